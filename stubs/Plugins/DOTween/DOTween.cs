// Stand-in for DOTween (namespace DG.Tweening): src/BRIDEREN/ShopView.cs imports the namespace but calls
// none of its members, so the namespace is all that stands here. Written from the project's callers.
namespace DG.Tweening
{
}

// Namespaces that files import with `using` but from which they take no type. An empty declaration
// is enough to make each one exist. (Valvador.SceneManager is not declared: inside namespace
// Valvador it would hide UnityEngine.SceneManagement.SceneManager.)
namespace BRIDEREN.Helper {}
namespace BRIDEREN.Collections {}
namespace BRIDEREN.Extension {}
namespace Valvador.JSON {}
namespace Valvador.SSData {}
namespace Valvador.Common.Primitives {}
namespace Valvador.Extensions {}
namespace Valvador.UI {}
namespace Valvador.BasicAttribute {}
namespace GameLogic {}
namespace GameDataDefine {}
namespace SBObject {}
namespace DataTable {}
namespace RuntimeUILibrary {}
namespace EZGUI.PanelFramework {}

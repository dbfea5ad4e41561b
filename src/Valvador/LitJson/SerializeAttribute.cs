/*
 * Delegate that returns an IJsonWrapper without taking input.
 */
namespace Valvador.LitJson
{
	public delegate IJsonWrapper WrapperFactory();
}

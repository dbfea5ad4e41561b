/*
 * Conversion factors between metres, feet, kilometres, inches and speed units, plus Fahrenheit and
 * Celsius conversions that undo each other: 75 °F gives about 23.9 °C, and that converts back to
 * 75 °F.
 */
namespace BRIDEREN.Simulation
{
    public static class Units
    {
        public const float m2ft = 3.2808f;
        public const float km2ft = 3280.8f;
        public const float ft2m = 0.3048037f;
        
        public const float mph2ftps = 1.467f;
        public const float ftps2kmph = 1.0972933f;
        
        public const float in2mm = 25.4f;
        public const float in2ft = 0.08333232f;
        
        public static float Fahrenheit2Celsius(float f)
        {
            return (f - 32f) / 1.8f;
        }

        public static float Celsius2Fahrenheit(float c)
        {
            return c * 1.8f + 32f;
        }
    }
}

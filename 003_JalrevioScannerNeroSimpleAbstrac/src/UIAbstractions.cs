/*
 * Declares a stateless class whose nested enum picks one of two main page modes.
 */
namespace Jalrevio.Scanner.NeroSimple.Abstractions
{
    public class UIAbstractions
    {
        public enum MainPageMode
        {
            ELM327Adapter,
            JalrevioSensorReading
        }

        public UIAbstractions()
        {
        }
    }
}

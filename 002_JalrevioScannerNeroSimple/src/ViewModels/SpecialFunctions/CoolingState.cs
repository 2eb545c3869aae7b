/*
 * Two cooling states: Normal or Overheat.
 */
namespace Jalrevio.Scanner.NeroSimple.ViewModels.SpecialFunctions
{
    public enum CoolingState
    {
        Normal,
        Overheat
    }
}

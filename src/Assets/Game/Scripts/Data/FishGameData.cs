/*
 * Empty data class that CurrencyObject passes to HyperGame as its data type argument.
 */
namespace Assets.Game.Scripts.Data
{
    public class FishGameData
    {

    }
}

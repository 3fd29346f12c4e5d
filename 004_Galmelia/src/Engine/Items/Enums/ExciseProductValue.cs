/*
 * Excise product categories; apNone is zero and so the default value.
 */
namespace Galmelia.Engine.Items.Enums
{
    public enum ExciseProductValue
    {
        apNone,
        apMineralOils,
        apTobacco,
        apAlcohol
    }
}

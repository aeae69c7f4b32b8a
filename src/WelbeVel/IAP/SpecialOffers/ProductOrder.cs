/*
 * Enum with two ways of ordering products: InOrder or Random.
 */
namespace WelbeVel.IAP.SpecialOffers
{
    public enum ProductOrder
    {
        InOrder,
        Random
    }
}

namespace WelbeVel.IAP.Products
{
    /// <summary>
    /// Anything that names a store product by its id.
    /// </summary>
    public interface IProduct
    {
    }
}

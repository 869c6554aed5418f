namespace Bribebex.TradeApi
{
    /// <summary>
    /// One T2 field, named as the packer and unpacker know it.
    /// </summary>
    public class T2Field
    {
        public T2Field(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

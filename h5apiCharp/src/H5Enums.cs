namespace h5apiCharp
{
    public enum CH5enumApiParamType
    {
    }

    public enum CH5enumExpireStatus
    {
    }

    public enum CH5enumMktStatu
    {
    }

    public enum CH5ServerNetStatus
    {
    }
}

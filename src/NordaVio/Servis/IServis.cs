namespace NordaVio.Servis
{
    /// <summary>
    /// Marker for the services that Startup registers in the container.
    /// </summary>
    public interface IServis
    {
    }
}

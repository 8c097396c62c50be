namespace Onyx
{
    /// <summary>
    /// Marks a class that saves and loads itself in the binary save format.
    /// </summary>
    public interface IPersistentData
    {
    }

    /// <summary>
    /// Marks a class that also writes itself as JSON.
    /// </summary>
    public interface IPersistentDataJson
    {
    }
}

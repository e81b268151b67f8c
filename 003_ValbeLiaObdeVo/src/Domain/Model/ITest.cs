namespace ValbeLia.ObdeVo.Domain.Model
{
    /// <summary>
    /// A test held by a session.
    /// </summary>
    public interface ITest
    {
    }
}

using System;

namespace ValbeLia.ObdeVo.Domain.Model
{
    /// <summary>
    /// A piece of information held by a session; a session holds one of each kind.
    /// </summary>
    public interface ISessionInfo : IDisposable
    {
        string Comments { get; }

        bool IsSameKind(ISessionInfo other);
    }
}

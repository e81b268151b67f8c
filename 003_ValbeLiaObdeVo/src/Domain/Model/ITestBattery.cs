using System.Collections.Generic;
using ValbeLia.ObdeVo.Domain.ModelEntities;

namespace ValbeLia.ObdeVo.Domain.Model
{
    /// <summary>
    /// A set of tests that brings a session's tests up to date.
    /// </summary>
    public interface ITestBattery
    {
        /// <summary>
        /// Updates <paramref name="tests"/> in place.
        /// </summary>
        /// <returns>true when the list was changed.</returns>
        bool Refresh(List<Test> tests);
    }
}

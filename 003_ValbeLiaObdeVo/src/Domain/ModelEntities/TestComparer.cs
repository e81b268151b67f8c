using System.Collections.Generic;

namespace ValbeLia.ObdeVo.Domain.ModelEntities
{
    /// <summary>
    /// Orders tests by creation date, oldest first.
    /// </summary>
    public class TestComparer : IComparer<Test>
    {
        public int Compare(Test x, Test y)
        {
            return x.CreationDate.CompareTo(y.CreationDate);
        }
    }
}

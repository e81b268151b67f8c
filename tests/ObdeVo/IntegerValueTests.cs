/*
 * Checks that IntegerValue raises PropertyChanged with ValuePropertyName only when Value changes:
 * 3 over 3 and 4 over 4 raise nothing, and 3 to 4 raises once.
 */
using System.Collections.Generic;
using ValbeLia.ObdeVo.Framework;
using Xunit;

namespace Tests.ObdeVo
{
    public class IntegerValueTests
    {
        [Fact]
        public void PropertyChangedIsRaisedOnlyOnAChange()
        {
            var value = new IntegerValue(3);
            var names = new List<string>();
            value.PropertyChanged += (sender, e) => names.Add(e.PropertyName);

            value.Value = 3;
            value.Value = 4;
            value.Value = 4;

            Assert.Equal(new[] { IntegerValue.ValuePropertyName }, names);
            Assert.Equal(4, value.Value);
        }
    }
}

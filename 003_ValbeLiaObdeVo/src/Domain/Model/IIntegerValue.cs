/*
 * An object exposing a single integer that callers can read and replace.
 */
namespace ValbeLia.ObdeVo.Domain.Model
{
    public interface IIntegerValue
    {
        int Value { get; set; }
    }
}

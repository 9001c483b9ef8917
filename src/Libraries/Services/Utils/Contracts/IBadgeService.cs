/*
 * Sets a badge count; the uint type keeps the value from being negative.
 */
namespace velvivan.Libraries.Services.Utils.Contracts
{
    public interface IBadgeService
    {
        void SetCount(uint value);
    }
}

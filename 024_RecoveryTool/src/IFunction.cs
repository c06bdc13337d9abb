/*
 * Declares one contract: an Execute method that returns an int.
 */
namespace RecoveryTool
{
    interface IFunction
    {
        int Execute();
    }
}

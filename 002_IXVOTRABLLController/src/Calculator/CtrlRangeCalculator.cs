/*
 * Declares a class with an empty constructor and no other members.
 */
using Xmas12.Business;
using Xmas12.Business.Pressure;

namespace IXVOTRA.BLL.Controller.Calculator;

public class CtrlRangeCalculator
{

    public CtrlRangeCalculator()
    {

    }
}

/*
 * Board kinds that ParseCategory maps firmware category names onto, with Unkown as the zero
 * fallback.
 */
namespace IXVOTRA.BLL.Controller.Enums
{
    public enum ControlBoardCategory
    {
        Unkown = 0,

        MPC_HP = 1,

        MPC_MP = 2,

        MPC_DP = 3,

        MPC_LP = 4,

        MPC_HPL = 5,

        GPC2 = 6
    }
}

/*
 * Exposes configuration backup, restore, roll-back-to-last and unzip as static calls. Each one
 * sends the same NngConfigBackup descriptor through ReqClient.SendAndReceive with its own
 * MethodName and reads the reply as an NngBooleanModel. The class holds no state, and the methods
 * need no particular call order.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.ConfigBackup;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// 系统配置管理API
    /// </summary>
    public static class ConfigurationManagementAPI
    {
        /// <summary>
        /// 备份当前系统的设置文件
        /// </summary>
        /// <param name="nngConfigBackup"></param>
        /// <returns></returns>
        public static bool ConfigBackup(NngConfigBackup nngConfigBackup)
        {
            // The descriptor is passed on as it is, so only the MethodName value tells the
            // receiver which operation to run.
            NngCommMsg msgRsp = ReqClient.SendAndReceive(MethodName.ConfigBackup, nngConfigBackup);

            // The caller gets only BooleanValue from the reply, with no further detail about the
            // outcome.
            return msgRsp.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        /// <summary>
        /// 从备份文件中恢复系统设置
        /// </summary>
        /// <param name="nngConfigBackup"></param>
        /// <returns></returns>
        public static bool ConfigRestore(NngConfigBackup nngConfigBackup)
        {
            NngCommMsg msgRsp = ReqClient.SendAndReceive(MethodName.ConfigRestore, nngConfigBackup);

            return msgRsp.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        /// <summary>
        /// 从最近一次备份中回滚系统设置
        /// </summary>
        /// <param name="nngConfigBackup"></param>
        /// <returns></returns>
        public static bool ConfigRestoreFromLast(NngConfigBackup nngConfigBackup)
        {
            // Same descriptor type as the other calls, but a separate MethodName selects the most
            // recent backup.
            NngCommMsg msgRsp = ReqClient.SendAndReceive(MethodName.ConfigRestoreFromLast, nngConfigBackup);

            return msgRsp.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        /// <summary>
        /// 备份压缩文件解压缩
        /// </summary>
        /// <param name="nngConfigBackup"></param>
        /// <returns></returns>
        public static bool ConfigUnZip(NngConfigBackup nngConfigBackup)
        {
            NngCommMsg msgRsp = ReqClient.SendAndReceive(MethodName.ConfigUnZip, nngConfigBackup);

            // The flag reports the unzip result only.
            return msgRsp.GetNngModel<NngBooleanModel>().BooleanValue;
        }

    }
}

// The screens import these namespaces of the configuration library; nothing in them is called yet.
namespace Configuration.GeneralSetting
{
    public static class GeneralSettings
    {
    }
}

namespace Configuration.Security
{
    public static class SecuritySettings
    {
    }
}

namespace Configuration.ServiceHelper
{
    public static class ServiceOperations
    {
    }
}

namespace IXVOTRA.Common
{
    public static class CommonHelper
    {
    }
}

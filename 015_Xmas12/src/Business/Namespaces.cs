// Callers import these namespaces without using a type from them; each needs one type to exist.
namespace Xmas12.Business.BaseDevice { internal static class Namespace { } }
namespace Xmas12.Business.DigitalInputOutput { internal static class Namespace { } }
namespace Xmas12.Business.MeasureModule { internal static class Namespace { } }
namespace Xmas12.Business.Module { internal static class Namespace { } }
namespace Xmas12.Business.OutputUnit { internal static class Namespace { } }

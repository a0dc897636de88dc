// Callers import this namespace without using a type from it; it needs one type to exist.
namespace Xmas12.Protocols.Serial.Dialogs { internal static class Namespace { } }

// Namespaces that some scripts import; none of their members are used.
namespace GamedevHelpers
{
}

namespace Localization
{
}

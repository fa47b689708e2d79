// Stands in for the namespaces NaughtyAttributes (editor attributes) and UnityEngine.PlayerLoop: the game imports them and uses nothing from them.
namespace NaughtyAttributes
{
}

namespace UnityEngine.PlayerLoop
{
}

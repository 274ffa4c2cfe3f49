// Stand-in for the UnityEngine engine API: Store.cs says `using UnityEngine.SocialPlatforms;` and uses nothing from it.
namespace UnityEngine.SocialPlatforms { }

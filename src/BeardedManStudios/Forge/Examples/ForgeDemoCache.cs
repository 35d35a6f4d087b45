using BeardedManStudios.Network;
using UnityEngine;

namespace BeardedManStudios.Forge.Examples
{
	public class ForgeDemoCache : MonoBehaviour
	{
		public string dummyData = string.Empty;
		private string dummyCacheKey = "dummyData";

		void Start()
		{
			/*
			 * Utilize Forge's built in caching
			 * here we let the server set the cache value
			 * and any client requesting for it will be notified
			 * of the result when it has the value.
			*/
			if (NetworkingManager.Instance.OwningNetWorker.IsServer)
			{
				// Only the server writes the value under this key.
				Cache.Set<string>(dummyCacheKey, dummyData);
				Debug.Log(dummyData.Length);
				Debug.Log(dummyData);
			}
			else
			{
				// The callback runs when the value arrives, after Start has returned.
				Cache.Request<string>(dummyCacheKey, (x) => {
					string cacheData = (string)x;
					Debug.Log(cacheData.Length);
					Debug.Log(cacheData);

					// Compares against this client's own inspector value, not a server copy.
					if (cacheData == dummyData)
						Debug.Log("Contents are identical");
				});
			}
		}
	}
}

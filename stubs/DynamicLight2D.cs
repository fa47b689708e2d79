// Stands in for the DynamicLight2D light renderer: nothing is drawn here, so Rebuild has nothing to do.
using UnityEngine;

namespace DynamicLight2D
{
	public class DynamicLight : MonoBehaviour
	{
		public void Rebuild()
		{
		}
	}
}

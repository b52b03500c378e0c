// Stand-in for DigitalRuby.LightningBolt (lightning bolt effect): keeps the bolt's ends; draws nothing.
using UnityEngine;

namespace DigitalRuby.LightningBolt {
	public class LightningBoltScript : MonoBehaviour {
		public GameObject StartObject;
		public Vector3 StartPosition;
		public GameObject EndObject;
	}
}

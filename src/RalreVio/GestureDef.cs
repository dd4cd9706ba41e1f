/*
 * Loads gesture definitions from the gestureDB text asset in Resources into a dictionary keyed by
 * id, behind a lazily created GestureData singleton. Each top-level JSON key becomes a GestureDef
 * whose Variants list is filled from a JSON array of flip and rotation entries. ColliderNb is
 * checked for being a power of two, but the definition is stored either way.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.IO;

namespace RalreVio {
	public class GestureVariant {
		public bool FlipH;
		public bool FlipV;
		public float Rot;
	};
	
	public class GestureDef  {
		public string 			Id;						// ID of gesture.
		public int				MaxScore;				// max score attainable
		public int				PerfectScore;			// score for finishing under the perfect line
		public float			MinCompletedPercentageOK;	// minimum percentage before wrongly placing the bullet
		public int 				ColliderNb;				// number of segment
		public float			ColliderSize;			// potential radius of a circollider
		public int 				StartTolerance;			// precheck about when play pressed
		public int 				EndTolerance;			// postcheck about when finish pressed
		public System.Collections.Generic.List<GestureVariant>		Variants;	// variants of the same gesture
	};
	
	public class GestureData {
		static GestureData _instance = null;
		
		System.Collections.Generic.Dictionary<string, GestureDef> _gestureDb = new System.Collections.Generic.Dictionary<string, GestureDef>();
		
		public static GestureData Instance {
			get {
				if ( _instance == null ) {
					_instance = new GestureData();
					_instance.Init();
				}
				return _instance;
			}
		}
		
		public GestureDef GetGestureDef( string id ) {
			GestureDef def = null;
			// A missing id logs an error and returns null. A null id makes TryGetValue throw
			// ArgumentNullException.
			bool ok = _gestureDb.TryGetValue(id, out def);
			if ( !ok ) { Debug.LogError("Gesture " + id + " not found"); }
			return ok ? def : null;
		}
		
		public void Init () {
			TextAsset text = Resources.Load<TextAsset> ("gestureDB");
			
			// Clearing first lets a repeated Init reload the asset without stale entries, while
			// keeping the same dictionary instance.
			_gestureDb.Clear();
			
			JSONNode node = JSON.Parse (text.text);
			JSONClass json = node.AsObject;
			foreach (KeyValuePair<string, JSONNode> kvp in json) {
				GestureDef gestureDef = new GestureDef { Id = kvp.Key, 
					MaxScore = kvp.Value["MaxScore"].AsInt,
					PerfectScore = kvp.Value["PerfectScore"].AsInt,
					MinCompletedPercentageOK = kvp.Value["MinCompletedPercentageOK"].AsFloat,
					ColliderNb = kvp.Value["ColliderNb"].AsInt,
					ColliderSize = kvp.Value["ColliderSize"].AsFloat,
					StartTolerance = kvp.Value["StartTolerance"].AsInt,
					EndTolerance = kvp.Value["EndTolerance"].AsInt,
					Variants = new System.Collections.Generic.List<GestureVariant>(),
				};
				
				// A duplicate is only logged; the later entry replaces the earlier one.
				if ( _gestureDb.ContainsKey(gestureDef.Id) ) {
					Debug.LogError(" Duplicated key found: " + gestureDef.Id); 
				}
				
				_gestureDb[gestureDef.Id] = gestureDef;
				// n & (n-1) clears the lowest set bit, so it is zero only for powers of two. For
				// example, 8 & 7 = 0 passes, while 6 & 5 = 4 fails. The != 0 test rejects 0, which
				// would otherwise pass.
				bool isPowerOfTwo = ((gestureDef.ColliderNb & (gestureDef.ColliderNb - 1)) == 0) && gestureDef.ColliderNb != 0;
				if ( !isPowerOfTwo ) {
					Debug.LogError("Gesture " + gestureDef.Id + " has collider number non power of two");
				}
				
				foreach (JSONNode variantJSON in kvp.Value["Variants"].AsArray)
				{
					gestureDef.Variants.Add( new GestureVariant { 
						FlipH = variantJSON["FlipH"].AsBool,
						FlipV = variantJSON["FlipV"].AsBool,
						Rot = variantJSON["Rot"].AsFloat,
					} );
				}
			}
		}
	}
}

/*
 * Loads dunk definitions from the dunkDB text asset in Resources into a dictionary keyed by id,
 * reached through a lazily created DunkData singleton. DunkDef is a plain record of values for the
 * run, gesture and dunk phases. DunkData.Init builds one DunkDef per top-level JSON key. It splits
 * GesturePool from a single semicolon-separated string and reads GestureChainBonus from a nested
 * object keyed by integer strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework.IO;

namespace RalreVio {
	public class DunkDef
	{
		public string 					Id;												// ID of dunk is the actual image DB key.
		public int 						Price				= 0;
		
		public int						StarDifficulty		= 0;
		
		public float 					RunBulletTime;										// running
		public float 					RunGameDuration		= 0f;
		public float 					RunSpeedIncreasePerTap	= 0f;
		public float 					RunSpeedDecreasePerSecond = 0f;
		public int 						RunSuccessPercent	= 0;
		public int 						RunPerfectPercent	= 0;
		public int 						RunSuccessPoints	= 0;
		public int 						RunPerfectPoints	= 0;
		public int 						RunTimeBonus		= 0;							// final timeleft score per second
		
		public float					GestureBulletTime;									// gestures
		public System.Collections.Generic.List<string> GesturePool;
		public int 						GestureNb;											// number of gestures to do
		public float 					GestureTotalTime	= 0f;							// time it takes to complete all gesture (not single one)
		public float 					MaxGestureTime		= 0f;
		public int 						GestureSuccessPercent	= 0;
		public int 						GesturePerfectPercent	= 0;
		public int 						GestureTimeBonus	= 0;							// bonus for finishing gestures with time left
		public System.Collections.Generic.Dictionary<int, int>	GestureChainBonus;		// number of gestures to chain correctly -> bonus score
		
		public float					DunkBulletTime;										// dunk
	};
	
	public class DunkData : System.Object {
		static DunkData _instance = null;
		public static DunkData Instance {
			get {
				// The first access creates the instance and runs Init, so the asset is parsed once
				// and later accesses reuse the filled dictionary.
				if ( _instance == null ) {
					_instance = new DunkData();
					_instance.Init();
				}
				return _instance;
			}
		}
		
		public System.Collections.Generic.Dictionary<string, DunkDef>	DunkDic { get; private set; }
		public DunkDef GetDunkDef( string id ) {
			DunkDef def 	= null;
			// A null id short-circuits before TryGetValue, which would throw on a null key.
			// Unknown ids also return null.
			bool ok 		= id != null && DunkDic.TryGetValue(id, out def);
			return ok ? def : null;
		}
		
		public void Init () {
			TextAsset text = Resources.Load<TextAsset> ("dunkDB");
			
			// Each Init replaces DunkDic with a fresh dictionary, so calling it again rebuilds
			// everything from the asset.
			DunkDic 		= new System.Collections.Generic.Dictionary<string, DunkDef>();
			
			JSONNode node 	= JSON.Parse (text.text);
			JSONClass json 	= node.AsObject;
			
			foreach (KeyValuePair<string, JSONNode> kvp in json) {
				// Scalar fields are read by name from the entry's JSON object. The two collections
				// start empty and are filled after the entry is stored.
				DunkDef dunkDef = new DunkDef { Id = kvp.Key, 
												Price = kvp.Value["Price"].AsInt,
												StarDifficulty = kvp.Value["StarDifficulty"].AsInt,
												RunGameDuration = kvp.Value["RunGameDuration"].AsFloat,
												RunBulletTime = kvp.Value["RunBulletTime"].AsFloat,
												RunSpeedIncreasePerTap = kvp.Value["RunSpeedIncreasePerTap"].AsFloat,
												RunSpeedDecreasePerSecond = kvp.Value["RunSpeedDecreasePerSecond"].AsFloat,
												RunSuccessPercent = kvp.Value["RunSuccessPercent"].AsInt,
												RunPerfectPercent = kvp.Value["RunPerfectPercent"].AsInt,
												RunSuccessPoints = kvp.Value["RunSuccessPoints"].AsInt,
												RunPerfectPoints = kvp.Value["RunPerfectPoints"].AsInt,
												RunTimeBonus = kvp.Value["RunTimeBonus"].AsInt,
												GestureBulletTime = kvp.Value["GestureBulletTime"].AsFloat,
												GesturePool = new System.Collections.Generic.List<string>(),
												GestureNb = kvp.Value["GestureNb"].AsInt,
												GestureTotalTime = kvp.Value["GestureTotalTime"].AsFloat,
			                                    MaxGestureTime = kvp.Value["MaxGestureTime"].AsFloat,
			                                    GestureSuccessPercent = kvp.Value["GestureSuccessPercent"].AsInt,
			                                    GesturePerfectPercent = kvp.Value["GesturePerfectPercent"].AsInt,
												GestureTimeBonus = kvp.Value["GestureTimeBonus"].AsInt,
												GestureChainBonus = new System.Collections.Generic.Dictionary<int, int>(),
												DunkBulletTime = kvp.Value["DunkBulletTime"].AsFloat,
			};

				// A duplicate is only logged, not skipped; the later entry overwrites the earlier
				// one.
				if ( DunkDic.ContainsKey(dunkDef.Id) ) {
					Debug.LogError(" Duplicated key found: " + dunkDef.Id); 
				}
				
				DunkDic[dunkDef.Id] = dunkDef;
				// RemoveEmptyEntries drops blank pieces, so "a;;b;" yields the two entries a and
				// b.
				dunkDef.GesturePool.AddRange(kvp.Value["GesturePool"].Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
				foreach (KeyValuePair<string, JSONNode> kvpChains in kvp.Value["GestureChainBonus"].AsObject) {
					// int.Parse throws on a key that isn't an integer, which aborts Init with
					// DunkDic only partly filled. For example, {"3": 50} maps a chain of 3 to a
					// bonus of 50.
					dunkDef.GestureChainBonus[int.Parse(kvpChains.Key)] = kvpChains.Value.AsInt;
				}
			}
		}
	}
}

/*
 * Spawns particle effects by numeric id and tracks every live instance so they can be stopped by
 * id, by parent or all at once. Play finds the prefab in particleCache or loads it through
 * CGResource.Load, and both routes end in ParticleLoadCallback. That callback instantiates the
 * prefab, attaches this component, places the effect and schedules one-shot effects for
 * destruction. particleTable maps each id to its live instances, and OnDestroy removes an instance
 * from it however it was destroyed. particleCacheTime records when each cached prefab was last
 * used; once more than 30 are cached, a cleanup pass drops stale ones, allowing less idle time the
 * bigger the cache is.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CGParticle : MonoBehaviour
{
	/// <summary>
	/// Holds loaded prefabs by id. It is kept in step with particleCacheTime, so entries are added
	/// to and removed from both together.
	/// </summary>
	static Dictionary<ushort, GameObject> particleCache = new Dictionary<ushort, GameObject>();
	static Dictionary<ushort, float> particleCacheTime = new Dictionary<ushort, float>();
	/// <summary>
	/// Counts prefabs dropped from the cache since the last Resources.UnloadUnusedAssets call.
	/// </summary>
	static int unloadedParticleCache = 0;
	static Dictionary<ushort, List<CGParticle>> particleTable = new Dictionary<ushort, List<CGParticle>>();
	[HideInInspector]
	public ushort particleId;
	static int LastCleanFrame = 0;

	void OnDestroy()
	{
		// Unity gives per-renderer material copies "(Instance)" in their name and does not free
		// them with the object, so they are destroyed here; shared prefab materials are left
		// alone.
		var renderers = GetComponentsInChildren<Renderer>(true);
		
		foreach (var tmpRenderer in renderers)
		{
			for (int i = 0; i < tmpRenderer.sharedMaterials.Length; i++)
			{
				if (tmpRenderer.sharedMaterials[i] && tmpRenderer.sharedMaterials[i].name.Contains("(Instance)"))
				{
					Destroy(tmpRenderer.sharedMaterials[i]);
				}
			}
		}

		// Stop removes an instance from its list before the deferred destroy runs, so the entry
		// may already be gone here; this check covers that case as well as timed self-destruction.
		if(particleTable.ContainsKey(particleId) && particleTable[particleId].Contains(this))
		{
			particleTable[particleId].Remove(this);
		}
	}

	static GameObject m_ParticleRoot;
	public static GameObject particleRoot
	{
		get
		{
			// Unity's null test is also true for a destroyed object, so the holder is recreated if
			// it has been destroyed.
			if(m_ParticleRoot == null)
			{
				m_ParticleRoot = new GameObject(typeof(CGParticle).ToString());
			}

			return m_ParticleRoot;
		}
	}

	static bool enableParticle = true;
	/// <summary>
	/// Disabling also stops every live effect, and later Play calls are ignored unless force is
	/// true.
	/// </summary>
	public static void SwitchParticle(bool enable)
	{
		enableParticle = enable;
		if (!enable)
		{
			Stop();
		}
	}

	public static void PlayLoop(ushort particleId)
	{
		Play(particleId, true, null, Vector3.zero, Quaternion.identity);
	}

	public static void PlayLoop(ushort particleId, Transform parent)
	{
		Play(particleId, true, parent, Vector3.zero, Quaternion.identity);
	}

	public static void PlayLoop(ushort particleId, Transform parent, int layer)
	{
		Play(particleId, true, parent, Vector3.zero, Quaternion.identity, layer);
	}

	public static void Play(ushort particleId)
	{
		Play(particleId, false, null, Vector3.zero, Quaternion.identity);
	}

	public static void Play(ushort particleId, Transform parent)
	{
		Play(particleId, false, parent, Vector3.zero, Quaternion.identity);
	}

	public static void Play(ushort particleId, Transform parent, bool force)
	{
		Play(particleId, false, parent, Vector3.zero, Quaternion.identity, -1, null, force);
	}

	public static void Play(ushort particleId, Transform parent, Vector3 position)
	{
		Play(particleId, false, parent, position, Quaternion.identity);
	}

	public static void Play(ushort particleId, Transform parent, int layer)
	{
		Play(particleId, false, parent, Vector3.zero, Quaternion.identity, layer);
	}

	public static void Play(ushort particleId, Vector3 position, Quaternion rotation)
	{
		Play(particleId, false, null, position, rotation);
	}

	public static void PlayTween(ushort particleId, Transform parent, Vector3 position, Vector3[] path)
	{
		Play(particleId, false, parent, position, Quaternion.identity, -1, path);
	}

	public static void Stop()
	{
		var particleKeys = new ushort[particleTable.Count];
		particleTable.Keys.CopyTo (particleKeys, 0);
		List<CGParticle> particles;
		int i = 0;
		for (; i < particleKeys.Length; ++i) 
		{
			if (!particleTable.TryGetValue(particleKeys[i], out particles))
				return;
			// Walking from the end keeps RemoveAt from shifting entries not yet visited; Destroy
			// itself takes effect at the end of the frame.
			for (int j = particles.Count - 1; j >= 0; --j)
			{
				Destroy(particles[j].gameObject);
				particles.RemoveAt(j);
			}
		}
	}

	public static void Stop(ushort particleId)
	{
		Stop(particleId, null);
	}

	/// <summary>
	/// A null parent stops every instance of the id; otherwise only instances whose direct parent
	/// is that transform are stopped.
	/// </summary>
	public static void Stop(ushort particleId, Transform parent)
	{
		List<CGParticle> particles;
		if (!particleTable.TryGetValue(particleId, out particles))
			return;
		for (int i = particles.Count - 1; i >= 0; --i) 
		{
			if (null != parent && parent != particles[i].transform.parent)
				continue;
			Destroy(particles[i].gameObject);
			particles.RemoveAt(i);
		}
	}

	/// <summary>
	/// Every public Play and PlayLoop overload ends here. The id is padded to five digits, so id 42
	/// loads "Particle_00042". A cached prefab is used at once; otherwise CGResource.Load later
	/// calls ParticleLoadCallback with the trailing arguments in the order that method unpacks
	/// them, so the two lists must stay aligned.
	/// </summary>
	static void Play(ushort particleId, bool loop, Transform parent, Vector3 position, Quaternion rotation, int layer = -1, Vector3[] path = null, bool force = false)
	{		
		if (enableParticle == false && force == false)
		{
			return;
		}

		if (particleCache.ContainsKey(particleId))
		{
			ParticleLoadCallback("Particle_" + particleId.ToString("00000"), particleCache[particleId], particleId, loop, parent, position, rotation, layer, path);
		}
		else
		{
			CGResource.Load("Particle_" + particleId.ToString("00000"), string.Empty, ParticleLoadCallback, particleId, loop, parent, position, rotation, layer, path);
		}
	}

	static void ParticleLoadCallback(string assetName, UnityEngine.Object asset, params object[] parameters)
	{
		if(asset == null)
			return;
					
		// Indices 0 to 6 follow the order of the arguments Play passes after the callback.
		ushort tmpParticleId = (ushort)parameters[0];
		bool tmpLoop = (bool)parameters[1];
		Transform tmpParent = (Transform)parameters[2];
		Vector3 tmpPosition = (Vector3)parameters[3];
		Quaternion tmpRotation = (Quaternion)parameters[4];
		int layer = (int)parameters[5];
		Vector3[] path = (Vector3[])parameters[6];

		// Each use refreshes the timestamp, so effects that play often stay cached.
		if (!particleCache.ContainsKey (tmpParticleId))
		{
			particleCache.Add (tmpParticleId, asset as GameObject);
			particleCacheTime.Add(tmpParticleId, Time.realtimeSinceStartup);
		} 
		else 
		{
			particleCacheTime[tmpParticleId] = Time.realtimeSinceStartup;
		}
		if (!particleTable.ContainsKey (tmpParticleId)) 
		{
			particleTable.Add (tmpParticleId, new List<CGParticle>());
		}

		CGParticle particle = (Instantiate(asset) as GameObject).AddComponent<CGParticle>();
		particle.particleId = tmpParticleId;
		particleTable[tmpParticleId].Add(particle);
		particle.gameObject.name = assetName;

		// A layer of -1 means the effect takes the parent's layer, or layer 11 when there is no
		// parent.
		if (layer == -1)
			LuaHelper.SetLayerRecursively(particle.transform, null != tmpParent && null != tmpParent.gameObject ? tmpParent.gameObject.layer : 11);
		else
			LuaHelper.SetLayerRecursively(particle.transform, layer);
			
		// The effect is parented before its local values are set, so position and rotation are
		// relative to the parent or to the shared root.
		particle.transform.SetParent(tmpParent != null ? tmpParent : particleRoot.transform);
		particle.transform.localPosition = tmpPosition;
		particle.transform.localScale = Vector3.one;
		particle.transform.localRotation = tmpRotation;

		// Looping effects live until Stop. A one-shot effect lives for the largest startDelay plus
		// duration among its ParticleSystems: 0.5+2 and 0+1.5 give 2.5 seconds, and with no
		// ParticleSystem the object goes at the end of the frame.
		if (tmpLoop == false)
		{
			float duration = 0.0f;

			var subParticles = particle.GetComponentsInChildren<ParticleSystem>(true);
			for (int i = 0; i < subParticles.Length; i++)
			{
					duration = Mathf.Max(subParticles[i].startDelay + subParticles[i].duration, duration);
			}
			
			Destroy(particle.gameObject, duration);
			
			// The optional path is tweened linearly over that same lifetime and tied to the
			// particle's GameObject.
			if(path != null)
			{
				LuaHelper.TweenVector3s(value => 
				{
					particle.transform.localPosition = value;
				}, 
			    particle.transform.localPosition, path, duration, Ease.Linear, null, particle.gameObject);
			}
		}

		// Cleanup runs at most once per frame, and only while more than 30 prefabs are cached.
		if (particleCache.Count > 30 && LastCleanFrame != Time.frameCount) 
		{
			ReleaseParticleCache();		
		}
	}

	static void ReleaseParticleCache()
	{
		// Ids are collected first because removing from a dictionary while enumerating its keys
		// throws. Dropping an entry only forgets the prefab reference, and live instances keep
		// playing.
		List<ushort> releasedIds = new List<ushort>();
		LastCleanFrame = Time.frameCount;
		foreach (var id in particleCacheTime.Keys)
		{
			if(DetermineReleaseParticle (particleCacheTime.Count, particleCacheTime [id]))
			{
				releasedIds.Add(id);
			}
		}

		for (int i = 0; i < releasedIds.Count; i++) 
		{
			particleCache.Remove(releasedIds[i]);
			particleCacheTime.Remove(releasedIds[i]);
		}

		unloadedParticleCache += releasedIds.Count;
		// Once more than 20 prefabs have been dropped in total, unused assets are unloaded and the
		// count starts again.
		if (unloadedParticleCache > 20) 
		{
			Resources.UnloadUnusedAssets ();
			unloadedParticleCache = 0;
		}
	}

	/// <summary>
	/// The allowed idle time shrinks as the cache grows, and boundary values fall to the earlier
	/// branch. From 30 to 50 entries the limit is 20 seconds, from 51 to 80 it is 10, from 81 to
	/// 100 it is 5, above 100 it is 1, and below 30 nothing is released. With 60 entries, a prefab
	/// last used 12 seconds ago is released.
	/// </summary>
	static bool DetermineReleaseParticle(int totalParticle, float particleTimestamp)
	{
		if (totalParticle >= 30 && totalParticle <= 50) 
		{
			if(Time.realtimeSinceStartup - particleTimestamp > 20)
			{
				return true;
			}
		} 
		else if (totalParticle >= 50 && totalParticle <= 80)
		{
			if(Time.realtimeSinceStartup - particleTimestamp > 10)
			{
				return true;
			}
		} 
		else if (totalParticle >= 80 && totalParticle <= 100) 
		{
			if(Time.realtimeSinceStartup - particleTimestamp > 5)
			{
				return true;
			}
		} 
		else if (totalParticle >= 100) 
		{
			if(Time.realtimeSinceStartup - particleTimestamp > 1)
			{
				return true;
			}
		}

		return false;
	}
}

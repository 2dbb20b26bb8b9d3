/*
 * Wraps one pooled GameObject and indexes its child components so other code can reach them
 * without searching again. The first Init scans every component in the hierarchy, including
 * inactive ones, and sorts each into typed lists and name-keyed dictionaries. These keep the
 * starting trail, particle and material values so they can be restored later. Later Init calls
 * only refresh the path, the use flag, the unit and after-effect flags, and the use time.
 * TrailRendererEnable and its coroutine share fDelayRendererEnableTime to hold trails hidden for a
 * short delay after re-enabling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CVisual
{
	/// <summary>
	/// Starting trail settings, saved per renderer name so a trail can be restored after it was
	/// switched off.
	/// </summary>
	public struct stTrailRenderer
	{
		public float time;
		public float startWidth;
		public float endWidth;

		public stTrailRenderer(float _time, float _startWidth, float _endWidth)
		{
			time = _time;
			startWidth = _startWidth;
			endWidth = _endWidth;
		}
	}

	/// <summary>
	/// Starting particle settings, saved once per particle system name during the first Init.
	/// </summary>
	public struct stParticleSystem
	{
		public string strName;
		public float fStartSize;
		public float fEmissionRate;
		public float fStartDelay;
		public Color color;

		public stParticleSystem(string _strName, float _fStartSize, float _fEmissionRate, float _fStartDelay, Color _color)
		{
			strName = _strName;
			fStartSize = _fStartSize;
			fEmissionRate = _fEmissionRate;
			fStartDelay = _fStartDelay;
			color = _color;
		}
	}

	/// <summary>
	/// Shader name and colour recorded per material name. bInitAlpha starts false and can only be
	/// set true. Because this is a struct, calling SetInitAlpha on a value read from a dictionary
	/// changes only that copy, so the value must be stored back to keep the flag.
	/// </summary>
	public struct stShader
	{
		public string strName;
		public Color color;
		private bool bInitAlpha;

		public stShader(string _strName, Color _color)
		{
			strName = _strName;
			color = _color;
			bInitAlpha = false;
		}

		public bool GetInitAlpha()
		{
			return bInitAlpha;
		}

		public void SetInitAlpha()
		{
			bInitAlpha = true;
		}
	}

	public GameObject pGameObject;
	public Transform pTransform;
	public short sVisualIndex;

	/// <summary>
	/// Every component found under pGameObject on the first Init. In after-effect mode this
	/// excludes the ones Init destroyed.
	/// </summary>
	public List<Component> lstComponent;
	/// <summary>
	/// Maps each Transform name in the hierarchy, including the root, to its Transform. When names
	/// repeat, the first one found is kept.
	/// </summary>
	public Dictionary<string, Transform> dicBipSocket;

	public UnityEngine.AI.NavMeshAgent pNavMeshAgent;
	public CAnimatorController pAnimatorController;
	public Animator pAnimator;
	public Rigidbody pRigidbody;

	public List<TrailRenderer> lstTrailRenderer;
	public Dictionary<string, stTrailRenderer> dicTrailRenderer;

	public List<Collider> lstCollider;
	public List<CCollisionProcess> lstCollisionProcess;

	public List<Renderer> lstRenderer;
	public Dictionary<string, stShader> dicShader;
	/// <summary>
	/// Filled the same way as dicShader in Init, so both start equal. This one serves as a second
	/// copy of the starting values.
	/// </summary>
	public Dictionary<string, stShader> dicOriginShader;
	public stCardInfo.e_Color eCardColor;

	public List<ParticleSystem> lstParticleSystem;
	public Dictionary<string, stParticleSystem> dicSaveParticleSystem;

	public Dictionary<string, List<Texture>> dicTexturePart;

	public List<UILabel> lstUILabel;

	public Projector pProjector;

	public CRotationToCamera pRotationToCamera;
	public CStunStartPosition pStunStartPosition;
	public UISprite uiSpriteShadow;
	public UISprite uiSpriteArrow;
	public UISprite uiSprite3v3Mark;

	public List<string> lstAnimation;
	public string strPrevAnimation;
	public string strLastAnimation;

	public Animation pAnimation;

	private bool m_bUse = false;

	/// <summary>
	/// Starts at 1 and Init only raises it, to the largest world-space bounds diagonal among the
	/// colliders.
	/// </summary>
	public float fColliderSize = 1.0f;

	public bool bUnit = false;
	public bool bReCycle = false;
	private bool bInit = false;

	/// <summary>
	/// Non-zero while trails are held disabled. It stores the Time.time at which the delayed
	/// re-enable is due.
	/// </summary>
	public float fDelayRendererEnableTime = 0.0f;
	public Vector3 v3Scale;
	public float fShaderAlpha;

	public float fUseTime;

	public string strPath = string.Empty;

	public bool bAfterEffect = false;
	
	public short sParentVisualIndex;
	public List<short> lstChildVisualIndex = new List<short>();

	public void SetUse(bool bValue)
	{
		m_bUse = bValue;
	}

	public bool GetUse()
	{
		return m_bUse;
	}

	/// <summary>
	/// Returns null when no CGamePlay instance exists, so callers must check the result.
	/// </summary>
	public CManager Manager(CManager.EManagerID eManagerID)
	{
		if (CSingletonMono<CGamePlay>.Instance == null) return null;
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}

	/// <summary>
	/// CVisual is not a MonoBehaviour, so Unity never calls this method; owners must call it
	/// explicitly. It releases only the animation list and the socket map.
	/// </summary>
	public void OnDestroy()
	{
		if (lstAnimation != null)
		{
			lstAnimation.Clear();
			lstAnimation = null;
		}

		
		if (dicBipSocket != null)
		{
			dicBipSocket.Clear();
			dicBipSocket = null;
		}
	}

	public void TrailRendererEnable(bool bEnable)
	{
		if (lstTrailRenderer != null)
		{
			// Enabling is split into two steps: the trail time is restored now, and the renderers
			// are switched on by the coroutine 0.2 s later.
			if (bEnable)
			{
				fDelayRendererEnableTime = Time.time + 0.2f;

				CVisualControl control = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

				// If the visual control or its UI is missing, no coroutine starts, the renderers
				// stay disabled, and fDelayRendererEnableTime keeps its future value.
				if (control != null && control.pUI != null)
				{
					control.pUI.StartCoroutine(TrailRendererEnable(0.2f));
				}
			}
			else
			{
				fDelayRendererEnableTime = 0.0f;
			}

			for (int i = 0; i < lstTrailRenderer.Count; ++i)
			{
				if (bEnable)
				{
					// This lookup finds an entry because Init records every trail's name. Trails
					// that share a name all get the first one's saved time.
					lstTrailRenderer[i].time = dicTrailRenderer[lstTrailRenderer[i].name].time;
				}
				else
				{
					lstTrailRenderer[i].enabled = false;
					// Setting time to zero along with disabling the renderer drops the trail that
					// was already drawn.
					lstTrailRenderer[i].time = 0.0f;
				}
			}
		}
	}

	IEnumerator TrailRendererEnable(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		// Clearing this marks the delay as finished before the renderers are switched back on.
		fDelayRendererEnableTime = 0.0f;

		if (lstTrailRenderer != null)
		{
			for (int i = 0; i < lstTrailRenderer.Count; ++i)
			{
				lstTrailRenderer[i].enabled = true;
			}
		}
	}

	/// <summary>
	/// pGameObject must be assigned before the first call. The component scan runs only once,
	/// guarded by bInit, so a reused visual keeps its cached lists.
	/// </summary>
	public void Init(string _strPath, bool _bUnit = false, bool _bAfterEffect = false)
	{
		fUseTime = Time.time;

		strPath = _strPath;

		SetUse(true);

		bUnit = _bUnit;

		bAfterEffect = _bAfterEffect;

		if (bInit == false)
		{
			bInit = true;

			pTransform = pGameObject.transform;

			// The scale is captured once, so it reflects the object as it was when first
			// initialised.
			v3Scale = pTransform.localScale;

			if (lstComponent == null)
			{
				lstComponent = new List<Component>();
			}

			// Passing true includes components on inactive children, so parts that are hidden at
			// setup are still indexed.
			lstComponent.AddRange(pGameObject.GetComponentsInChildren<Component>(true));

			Component pComponent = null;

			for (int i = 0; i < lstComponent.Count; ++i)
			{
				pComponent = lstComponent[i];

				if (pComponent == null) continue;

				// Matching is done by exact type, so subclasses of these Unity types fall through
				// every branch and are not indexed.
				if (pComponent.GetType() == typeof(ParticleSystem))
				{
					ParticleSystem pParticleSystem = (ParticleSystem)pComponent;

					if (lstParticleSystem == null)
					{
						lstParticleSystem = new List<ParticleSystem>();
					}

					if (dicSaveParticleSystem == null)
					{
						dicSaveParticleSystem = new Dictionary<string, stParticleSystem>();
					}

					lstParticleSystem.Add(pParticleSystem);

					if (dicSaveParticleSystem.ContainsKey(pParticleSystem.name) == false)
					{
						// The starting values are stored only the first time a name appears, so
						// duplicate names reuse one saved record.
						dicSaveParticleSystem.Add(pParticleSystem.name, new stParticleSystem(pParticleSystem.name, pParticleSystem.startSize, pParticleSystem.emissionRate, pParticleSystem.startDelay, pParticleSystem.startColor));
					}
				}
				else if (pComponent.GetType() == typeof(Animation))
				{
					pAnimation = (Animation)pComponent;
				}
				else if (pComponent.GetType() == typeof(TrailRenderer))
				{
					TrailRenderer pTrailRenderer = (TrailRenderer)pComponent;

					if (lstTrailRenderer == null)
					{
						lstTrailRenderer = new List<TrailRenderer>();
					}

					if (dicTrailRenderer == null)
					{
						dicTrailRenderer = new Dictionary<string, stTrailRenderer>();
					}

					lstTrailRenderer.Add(pTrailRenderer);

					if (dicTrailRenderer.ContainsKey(pTrailRenderer.name) == false)
					{
						dicTrailRenderer.Add(pTrailRenderer.name, new stTrailRenderer(pTrailRenderer.time, pTrailRenderer.startWidth, pTrailRenderer.endWidth));
					}
				}
				else if (pComponent.GetType() == typeof(MeshRenderer) || pComponent.GetType() == typeof(SkinnedMeshRenderer))
				{
					Renderer pRenderer = (Renderer)pComponent;

					if (_bUnit)
					{
						// Unit models never cast or receive shadows.
						pRenderer.castShadows = false;
						pRenderer.receiveShadows = false;
					}

					if (lstRenderer == null)
					{
						lstRenderer = new List<Renderer>();
					}

					if (dicShader == null)
					{
						dicShader = new Dictionary<string, stShader>();
					}

					if (dicOriginShader == null)
					{
						dicOriginShader = new Dictionary<string, stShader>();
					}

					lstRenderer.Add(pRenderer);

					// Reading Renderer.materials gives this renderer its own material instances.
					// Entries are keyed by material name, and the first material with a given name
					// wins.
					for (int j = 0; j < pRenderer.materials.Length; ++j)
					{
						if (dicShader.ContainsKey(pRenderer.materials[j].name) == false)
						{
							Color color = Color.white;

							if (pRenderer.materials[j].HasProperty("_Color"))
							{
								color = pRenderer.materials[j].GetColor("_Color");
							}

							string shaderName = pRenderer.materials[j].shader.name;

							if (_bUnit)
							{
								// For units, the recorded shader name is replaced by a fixed
								// cutoff shader instead of the material's current one.
								shaderName = "FB/CharacterCutOff";
							}

							dicShader.Add(pRenderer.materials[j].name, new stShader(shaderName, color));
						}

						if (dicOriginShader.ContainsKey(pRenderer.materials[j].name) == false)
						{
							Color color = Color.white;

							if (pRenderer.materials[j].HasProperty("_Color"))
							{
								color = pRenderer.materials[j].GetColor("_Color");
							}

							string shaderName = pRenderer.materials[j].shader.name;

							if (_bUnit)
							{
								shaderName = "FB/CharacterCutOff";
							}

							dicOriginShader.Add(pRenderer.materials[j].name, new stShader(shaderName, color));
						}
					}
				}
				else if (pComponent.GetType() == typeof(Transform))
				{
					// This local hides the pTransform field. The field stays the root transform
					// set above.
					Transform pTransform = (Transform)pComponent;

					if (dicBipSocket == null)
					{
						dicBipSocket = new Dictionary<string, Transform>();
					}

					if (dicBipSocket.ContainsKey(pTransform.name) == false)
					{
						dicBipSocket.Add(pTransform.name, pTransform);
					}
				}
				else if (pComponent.GetType() == typeof(UILabel))
				{
					UILabel pUILabel = (UILabel)pComponent;

					if (lstUILabel == null)
					{
						lstUILabel = new List<UILabel>();
					}

					lstUILabel.Add(pUILabel);
				}
				else if (pComponent.GetType() == typeof(Animator))
				{
					Animator pAnimator = (Animator)pComponent;

					this.pAnimator = pAnimator;

					// AlwaysAnimate keeps the Animator updating while it is off-screen.
					this.pAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
				}
				else if (pComponent.GetType() == typeof(Projector))
				{
					// After-effect copies strip gameplay parts. Projectors, navigation, animator
					// controllers, collision handlers and colliders are destroyed and removed from
					// lstComponent, and decrementing i re-checks the element that slides into slot
					// i.
					if (bAfterEffect)
					{
						Object.Destroy(pComponent);
						lstComponent.RemoveAt(i);
						--i;
					}
					else
					{
						pProjector = (Projector)pComponent;
					}
				}
				else if (pComponent.GetType() == typeof(UnityEngine.AI.NavMeshAgent))
				{
					if (bAfterEffect)
					{
						Object.Destroy(pComponent);
						lstComponent.RemoveAt(i);
						--i;
					}
					else
					{
						UnityEngine.AI.NavMeshAgent pNavMeshAgent = (UnityEngine.AI.NavMeshAgent)pComponent;

						this.pNavMeshAgent = pNavMeshAgent;
					}
				}
				else if (pComponent.GetType() == typeof(CAnimatorUser) || pComponent.GetType() == typeof(CAnimatorMonster))
				{
					if (bAfterEffect)
					{
						Object.Destroy(pComponent);
						lstComponent.RemoveAt(i);
						--i;
					}
					else
					{
						CAnimatorController pAnimatorController = (CAnimatorController)pComponent;

						this.pAnimatorController = pAnimatorController;
					}
				}
				else if (pComponent.GetType() == typeof(CCollisionProcess))
				{
					if (bAfterEffect)
					{
						Object.Destroy(pComponent);
						lstComponent.RemoveAt(i);
						--i;
					}
					else
					{
						CCollisionProcess pCollisionProcess = (CCollisionProcess)pComponent;

						if (lstCollisionProcess == null)
						{
							lstCollisionProcess = new List<CCollisionProcess>();
						}

						lstCollisionProcess.Add(pCollisionProcess);
					}
				}
				else if (pComponent.GetType() == typeof(BoxCollider) || pComponent.GetType() == typeof(SphereCollider) || pComponent.GetType() == typeof(CapsuleCollider) || pComponent.GetType() == typeof(MeshCollider) || pComponent.GetType() == typeof(WheelCollider) || pComponent.GetType() == typeof(TerrainCollider))
				{
					if (bAfterEffect)
					{
						Object.Destroy(pComponent);
						lstComponent.RemoveAt(i);
						--i;
					}
					else
					{
						Collider pCollider = (Collider)pComponent;

						if (lstCollider == null)
						{
							lstCollider = new List<Collider>();
						}

						lstCollider.Add(pCollider);

						// The magnitude of the bounds size is its diagonal. For example, bounds of
						// (2, 2, 1) give sqrt(9) = 3, which replaces the default of 1.
						if (fColliderSize < pCollider.bounds.size.magnitude)
						{
							fColliderSize = pCollider.bounds.size.magnitude;
						}
					}
				}
				else if (pComponent.GetType() == typeof(Rigidbody))
				{
					pRigidbody = (Rigidbody)pComponent;
				}
			}

			// Created fresh at the end of the first scan. OnDestroy later clears it and sets it to
			// null.
			lstAnimation = new List<string>();
		}
	}
}

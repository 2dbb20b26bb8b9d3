using UnityEngine;

[ExecuteInEditMode]
public class RuntimeLightmap : MonoBehaviour
{
	public LightmapsMode lightmapsMode;
	public Texture2D[] lightmapTextures;

	void Start ()
	{
		// Each texture becomes one lightmap, in array order. Only the color map is set. The
		// scene's lightmap list is replaced as a whole.
		LightmapData[] datas = new LightmapData[lightmapTextures.Length];

		for (int i=0; i<datas.Length; i++)
		{
			datas[i] = new LightmapData();
			datas[i].lightmapColor = lightmapTextures[i];
		}

		LightmapSettings.lightmaps = datas;
		LightmapSettings.lightmapsMode = lightmapsMode;
	}

	void Update ()
	{
	}
}

/*
 * Moves a point along an arc from v3StartPos toward a target. Update blends start and end linearly
 * by fScaledTime, which the caller must set first, then adds a height lift and stores the result
 * in v3Position.
 */
using UnityEngine;

public class CJumpLine
{
	public long lUserSeq;
	public Vector3 v3Position;
	public Vector3 v3StartPos;
	public Vector3 v3EndPos;
	public float fDistance;
    public float fStartTime;
    public float fDurationTime;
    public float fEndTime;
    public float fScaledTime;
    public short sVisualIndex;

    public CVisual pVisual;


	protected Vector3 GetDirection(Vector3 _dir)
	{
		Vector3 dir = _dir;
		dir.x = v3EndPos.x - v3StartPos.x;
		dir.z = v3EndPos.z - v3StartPos.z;
		dir.y = v3EndPos.y - v3StartPos.y;

		if (dir.x == 0f && dir.y == 0f && dir.z == 0f)
		{
			return _dir;
		}

		dir.Normalize();
		return dir;
	}

    public void Update(Vector3 v3Target, float fHeight = 1f)
    {
        v3EndPos = v3Target;

        float fTime = fScaledTime;

        Vector3 direction = GetDirection(v3Position);

        direction.x = v3StartPos.x + ((v3EndPos.x - v3StartPos.x) * fTime);
        direction.z = v3StartPos.z + ((v3EndPos.z - v3StartPos.z) * fTime);
        // The lift is (-4(t-0.5)²+1)·5·fHeight·sin(10°). It is zero at t=0 and t=1 and peaks at
        // t=0.5, where fHeight 1 gives about 5·0.174 ≈ 0.87. The vector from GetDirection is fully
        // overwritten above, so only this interpolation sets the position.
        direction.y = (v3StartPos.y + ((v3EndPos.y - v3StartPos.y) * fTime))
            + ((-4.0f * (fTime - 0.5f) * (fTime - 0.5f) + 1.0f) * (fHeight * 5.0f) * Mathf.Sin(10.0f * 3.14f / 180.0f));

        v3Position = direction;
    }
}

// Turns an enemy's art left or right (mirrors this object's x scale) to face the way it moves, or the fixed point a ghost flies to; a state can lock the facing (disableFlip).
using UnityEngine;

public class FlipArt : MonoBehaviour
{
	public bool facingRight = true;
	public bool disableFlip;

	// Face away from the way it moves (backing off).
	public bool directionFlip;

	private AIPathing aiPath;
	private Vector3 lastPosition;
	private bool hasStaticPosition;
	private Vector3 lookPoint;

	// A fixed point to face instead of the way it moves.
	public Vector3 staticPosition
	{
		get { return lookPoint; }
		set
		{
			lookPoint = value;
			hasStaticPosition = true;
		}
	}

	void Awake()
	{
		aiPath = GetComponentInParent<AIPathing>();
		lastPosition = transform.position;
	}

	void LateUpdate()
	{
		Vector3 position = transform.position;
		if (!disableFlip)
		{
			float dx = hasStaticPosition ? lookPoint.x - position.x : position.x - lastPosition.x;
			if (Mathf.Abs(dx) > 0.0001f)
			{
				facingRight = (dx > 0f) != directionFlip;
			}
		}
		lastPosition = position;
		Apply();
	}

	public void Flip()
	{
		facingRight = !facingRight;
		Apply();
	}

	// Faces the way its AIPathing points (direction, e.g. just turned by CallRotate); a straight up or down code keeps the side.
	public void Rectify()
	{
		if (aiPath != null)
		{
			switch (Mathf.Abs(aiPath.direction))
			{
				case 6:
				case 7:
				case 8:
					facingRight = true;
					break;
				case 1:
				case 2:
				case 3:
				case 4:
					facingRight = false;
					break;
			}
		}
		Apply();
	}

	private void Apply()
	{
		Vector3 scale = transform.localScale;
		float size = Mathf.Abs(scale.x);
		scale.x = facingRight ? size : -size;
		if (scale.x != transform.localScale.x)
		{
			transform.localScale = scale;
		}
	}
}

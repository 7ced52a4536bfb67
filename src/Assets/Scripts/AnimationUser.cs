/*
 * Fades this object's sprite alpha every frame, and Reset makes it fully opaque again without
 * changing its RGB.
 */
using UnityEngine;

public class AnimationUser : MonoBehaviour {

	public float speed = 4;

	private SpriteRenderer spr;

	void Awake () {
		spr = GetComponent<SpriteRenderer>();
	}

	// While enabled, the touched tile fades out
	void Update () {
		// At speed 4, alpha falls from 1 to 0 in 0.25 seconds and is clamped there.
		spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, Mathf.Max(0, spr.color.a - Time.deltaTime * speed));
	}

	public void Reset () {
		spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, 1);
	}
}

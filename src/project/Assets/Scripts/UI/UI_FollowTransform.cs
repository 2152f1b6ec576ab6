/*
 * Each LateUpdate, projects the target through the main camera to screen space and back through
 * the canvas camera, placing this element over it.
 */
using UnityEngine;

public class UI_FollowTransform : MonoBehaviour
{
	private RectTransform rt;

	public Transform target;

	public Camera camera;

	public Canvas canvas;

	public bool autoScale = true;

	private void Awake()
	{
		camera = Camera.main;
		rt = GetComponent<RectTransform>();
		canvas = base.transform.root.GetComponent<Canvas>();
	}

	private void LateUpdate()
	{
		if ((bool)target && (bool)rt && (bool)camera && (bool)canvas && (bool)canvas.worldCamera)
		{
			Vector2 vector = camera.WorldToScreenPoint(target.position);
			Vector2 vector2 = canvas.worldCamera.ScreenToWorldPoint(vector);
			rt.transform.position = vector2;
			// Scale shrinks as the camera zooms out: orthographic size 10 gives 0.5, size 5 gives
			// 1.
			float num = 5f / camera.orthographicSize;
			rt.localScale = new Vector3(num, num, num);
		}
	}
}

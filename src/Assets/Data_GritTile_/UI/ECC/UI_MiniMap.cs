/*
 * Shows the world camera's view as a rectangle on a minimap, and moves that camera when the player
 * clicks or drags on the minimap. Update sizes and places the rectangle from the view sizes of
 * both cameras. OnPointerDown and OnDrag convert the pointer into root-canvas local space and call
 * SetWorldPos, which maps the offset back to a position in the level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_MiniMap : MonoBehaviour , IPointerDownHandler , IDragHandler
{
	/// <summary>
	/// 世界摄像机。
	/// </summary>
	public Camera WorldCamera;
	/// <summary>
	/// UI摄像机节点。
	/// </summary>
	public Camera UICamera;
	/// <summary>
	/// 关卡摄像机节点。
	/// </summary>
	public Camera LevelCamera;

	Vector2 pos;
	Vector2 clickPos;
	Vector2 size;
	Vector2 scale;
	Vector2 levelSize;
	Vector2 worldSize;

	EditorControl ec;

	// Use this for initialization
	void Start () {
		size = GetComponent<RectTransform> ().rect.size;
		// Starts the range image at zero size, so nothing shows until Update first computes it.
		displayRangeImage.rectTransform.sizeDelta = Vector2.zero;
		ec = WorldCamera.GetComponent<EditorControl> ();
	}

	Vector2 lastWorldCameraPos;
	float lastWorldCameraOrthographicSize;
	/// <summary>
	/// 显示范围图片节点。
	/// </summary>
	public Image displayRangeImage;

	// Update is called once per frame
	void Update () {
		// Recomputes only after the world camera moves or zooms. The stored values start at zero,
		// so the first frame with a nonzero size always runs. Example: a 20x10 world view inside
		// an 80x40 level view gives scale 0.25. A camera offset of (20,-10) gives rangePos
		// (0.25,-0.25), which on a 200x100 minimap places the image at (50,-25).
		if (lastWorldCameraOrthographicSize != WorldCamera.orthographicSize || lastWorldCameraPos != (Vector2)WorldCamera.transform.position) 
		{
			lastWorldCameraOrthographicSize = WorldCamera.orthographicSize;
			lastWorldCameraPos = WorldCamera.transform.position;
			worldSize = Tool.CameraOrthographicSizeToWorldSize (WorldCamera);
			levelSize = Tool.CameraOrthographicSizeToWorldSize (LevelCamera);
			scale = new Vector2 (worldSize.x / levelSize.x, worldSize.y / levelSize.y);
			Vector2 cameraPos = WorldCamera.transform.position - LevelCamera.transform.position;
			Vector2 rangePos = new Vector2 (cameraPos.x / levelSize.x ,cameraPos.y / levelSize.y);

			displayRangeImage.rectTransform.sizeDelta = new Vector2 (scale.x * size.x, scale.y * size.y);
			displayRangeImage.rectTransform.anchoredPosition = new Vector2 (rangePos.x * size.x, rangePos.y * size.y);
		}
	}

	/// <summary>
	/// 设置世界摄像机位置。
	/// </summary>
	void SetWorldPos()
	{
		// Divides the offset from the minimap position by half the minimap size, then halves it,
		// giving a fraction of the level clamped to ±0.5. Example: a click 50 units right on a
		// 200-wide minimap gives 0.25, which is a quarter of the level width from the level
		// camera.
		scale = new Vector2 ((clickPos.x - pos.x) /  (size.x *0.5f), (clickPos.y - pos.y) / (size.y*0.5f)) * 0.5f;
		if (scale.x < -0.5f) 
		{
			scale.x = -0.5f;
		}
		else if(scale.x > 0.5f)
		{
			scale.x = 0.5f;
		}
		if (scale.y < -0.5f) 
		{
			scale.y = -0.5f;
		}
		else if(scale.y > 0.5f)
		{
			scale.y = 0.5f;
		}
		levelSize = Tool.CameraOrthographicSizeToWorldSize (LevelCamera);
		// When the world camera carries an EditorControl, the move goes through its SetCameraPos
		// instead of setting the transform directly.
		if (ec) 
		{
			ec.SetCameraPos(LevelCamera.transform.position + new Vector3(levelSize.x * scale.x,levelSize.y * scale.y,0));
		}
		else
		{
			WorldCamera.transform.position = LevelCamera.transform.position + new Vector3(levelSize.x * scale.x,levelSize.y * scale.y,0);
		}
	}

	/// <summary>
	/// 接口OnPointerDown实现。
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown (PointerEventData eventData)
	{
		clickPos = eventData.position;

		//将屏幕位置转换为局部坐标
		RectTransformUtility.ScreenPointToLocalPointInRectangle (transform.root.transform as RectTransform, clickPos, UICamera, out clickPos);

		//获取小地图在屏幕上的位置
		pos = RectTransformUtility.WorldToScreenPoint (UICamera, transform.position);

		//将位置转换为局部坐标
		RectTransformUtility.ScreenPointToLocalPointInRectangle (transform.root.transform as RectTransform, pos, UICamera, out pos);

		SetWorldPos ();
	}

	/// <summary>
	/// 接口OnDrag实现。
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnDrag(PointerEventData eventData)
	{
		// Only the pointer is refreshed here. pos keeps the value OnPointerDown recorded, so a
		// drag depends on an earlier press.
		clickPos = eventData.position;
		//将屏幕位置转换为局部坐标
		RectTransformUtility.ScreenPointToLocalPointInRectangle (transform.root.transform as RectTransform, clickPos, UICamera, out clickPos);
        SetWorldPos();
    }
}

/*
 * Keeps one shared manager, created from the UI/UI_FloatingTextManager prefab on first request,
 * that holds a list of floating texts and offers static helpers to create them at a position or
 * following a transform or unit. It records the root canvas and cameras at start and reapplies
 * each text's show state when a level is selected.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class UI_FloatingTextManager : MonoBehaviour
{
	public List<UI_FloatingText> list = new List<UI_FloatingText>();

	public RectTransform canvasRT;
	public Camera canvasCamera;

	public static UI_FloatingTextManager instance;

	public Camera mainCamera;

	public float initCameraSize = 4f;

	public static UI_FloatingTextManager GetInstance()
	{
		if(!instance)
		{
			instance = OBJ.CreateUI("UI/UI_FloatingTextManager",null).GetComponent<UI_FloatingTextManager>();
		}
		return instance;
	}

	//FloatingText应该在一个画布下
	void Start()
	{
		Canvas canvas = transform.root.GetComponent<Canvas>();		
		if(canvas)
		{			
			canvasRT = canvas.GetComponent<RectTransform>();
			canvasCamera = canvas.worldCamera;
		}
		
		mainCamera = Camera.main;
		initCameraSize = GameCamera.InitCameraSize;
	}

	void OnEnable()
	{
		// Subscribing only while enabled keeps a disabled or destroyed manager from receiving
		// level events.
		EventManager.E_SelectLevel += OnSelectLevel;
	}

	void OnDisable()
	{
		EventManager.E_SelectLevel -= OnSelectLevel;
	}

	void OnDestroy()
	{
		// Clearing the reference makes the next GetInstance build a new manager.
		instance = null;
	}

	void OnSelectLevel(Level level)
	{
		// Destroyed texts compare equal to null and are removed; i is stepped back so the element
		// shifted into that slot is not skipped.
		for(int i=0;i<list.Count;i++)
		{
			if(list[i]==null)
			{
				list.RemoveAt(i);
				i--;
			}
			else
			{
				list[i].SetShowState(list[i].GetShowState());
			}
		}
	}

	public static void DeleteFloatingText(UI_FloatingText ft)
	{
		if(GetInstance().list.Contains(ft))
		{
			GetInstance().list.Remove(ft);
			Destroy(ft.gameObject);
		}
	}	

	public static UI_FloatingText CreateFloatingText(string text)
	{
		UI_FloatingText ft = UI_FloatingText.Create(GetInstance());
		ft.SetText(text);
		return ft;
	}

	public static UI_FloatingText CreateFloatingText(string text,Vector2 pos)
	{
		UI_FloatingText ft = CreateFloatingText(text);
		ft.SetPos(pos);
		return ft;
	}

	public static UI_FloatingText CreateFloatingText(string text,Transform target)
	{
		UI_FloatingText ft = CreateFloatingText(text);
		ft.SetTarget(target);
		return ft;
	}

	public static UI_FloatingText CreateFloatingText(string text,Unit target)
	{
		UI_FloatingText ft = CreateFloatingText(text);
		ft.SetTarget(target.transform);
		ft.SetOffset( target.GetSize_Scale(new Vector2(0,0.5f),true) );
		return ft;
	}
}

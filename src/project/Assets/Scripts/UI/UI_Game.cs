/*
 * In-game HUD reached through a static instance set in Awake; it shows the virtual keys on phones
 * and reveals the game-over image after a delay counted down in Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Game : MonoBehaviour
{
	public Text gameTimeText;

	public Text deathNumberText;

	public Image iwGOImage;

	public GameResourceData timeGRD;

	public UI_VirtualKeyManager vkm;

	public UI_HP hpPanel;

	private static UI_Game instance = null;

	private float openIWGameOverTime;

	private static bool openBiliBiliDM;

	public static UI_Game GetInstance()
	{
		return instance;
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		if (Data.GamePlatform == GamePlatform.Phone)
		{
			vkm.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Enabling only starts a 0.7 s timer that Update later turns into showing the image; disabling
	/// cancels that timer and hides the image at once.
	/// </summary>
	public void SetIWGameOverImageEnable(bool be)
	{
		if (be)
		{
			openIWGameOverTime = 0.7f;
			return;
		}
		openIWGameOverTime = 0f;
		iwGOImage.enabled = be;
	}

	private void Update()
	{
		if (openIWGameOverTime > 0f)
		{
			openIWGameOverTime -= Time.deltaTime;
			if (openIWGameOverTime <= 0f)
			{
				iwGOImage.enabled = true;
			}
		}
	}
}

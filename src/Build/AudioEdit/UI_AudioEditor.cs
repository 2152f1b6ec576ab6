/*
 * Shows an audio player for one AudioData and lets the user replace its clip. Set ignores null,
 * shows the panel, hands the clip to the player and hides the replace button; a replacement from
 * the resource panel is applied, saved with its raw bytes and suffix, and shown again through Set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class UI_AudioEditor : MonoBehaviour
{
	public UI_AudioPlayer ap;
	public Button setButton;
	private AudioData ad;

	// Use this for initialization
	void Start ()
	{
		//绑定按钮点击事件
		this.setButton.onClick.AddListener (this.OnClickSetButton);
	}

	/// <summary>
	/// 当按钮被点击
	/// </summary>
	private void OnClickSetButton ()
	{
		if (this.ad != null) {
			// Only after Set has supplied data does the click open the resource panel.
			UI_AddResourcePanel.Create (null, new UI_AddResourcePanel.D_AddAudioEnd (this.OnSetAudioClipEnd));
		}
	}

	/// <summary>
	/// 当设置音频剪辑结束
	/// </summary>
	private void OnSetAudioClipEnd (AudioClip ac, byte[] data, string suffix)
	{
		//设置资源数据和保存音频数据
		this.ad.SetAudioClip (ac);
		this.ad.Save (data, suffix);
		// Re-running Set passes the new clip to the player.
		this.Set (this.ad);
	}

	/// <summary>
	/// 设置音频数据，传进null则不显示
	/// </summary>
	public void Set (AudioData ad, bool autoPlay = false)
	{
		if (ad == null) {
			return;
		}

		this.ad = ad;
		this.gameObject.SetActive (true);
		this.ap.Set (ad.GetAudioClip (), autoPlay);
		this.setButton.gameObject.SetActive (false);
	}
}

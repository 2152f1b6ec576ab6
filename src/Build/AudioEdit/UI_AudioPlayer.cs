/*
 * Plays one AudioClip on a looping AudioSource kept on a separate GameObject and keeps the time
 * text and progress slider in step with it. Set loads a clip or clears the display for null;
 * Update copies the play position into the slider each frame unless the user is dragging it.
 * Pointer events on the slider mark a drag, and releasing it seeks through SetPlaybackProgress.
 * isPause separates a pause made through Pause from a stop, which Update resets to the start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_AudioPlayer : MonoBehaviour
{
	// 组件
	public Text playTimeText;
	public Text playMaxTimeText;
	public Button playButton;
	public Slider playSlider;
	private bool isPause;
	private bool isControlPlaySlider;
	private AudioClip ac;
	private AudioSource audioSource;
	private UI_EventCallback ec;
	
	/// <summary>
	/// 在实例出来的时候
	/// </summary>
	void Awake ()
	{
		// Looping means playback restarts at the end rather than stopping.
		GameObject go = new GameObject ("AudioPlayer");
		this.audioSource = go.AddComponent<AudioSource> ();
		this.audioSource.loop = true;

		// 绑定按钮
		this.playButton.onClick.AddListener (this.PlayOrPause);
		// The callback component on the slider reports presses so that Update does not move the
		// handle under the user's pointer.
		this.ec = this.playSlider.gameObject.AddComponent<UI_EventCallback> ();
		this.ec.E_OnPointerDown += OnPointerDown;
		this.ec.E_OnPointerUp += OnPointerUp;
	}

	void OnDestroy(){
	}

	void OnEnable(){
	}

	void OnDisable(){
	}

	private void OnPointerDown(PointerEventData data)
	{
		this.isControlPlaySlider = true;
	}

	private void OnPointerUp(PointerEventData data)
	{
		this.isControlPlaySlider = false;
		//设置播放器进度
		this.SetPlaybackProgress(this.playSlider.value);
	}

	/// <summary>
	/// 轮询播放器进度
	/// </summary>
	private void Update ()
	{
		if (this.ac) {
			if (this.audioSource.isPlaying) {//如果正在播放状态

				this.playTimeText.text = this.audioSource.time.ToString ("f2");

				//如果没有在操作Slider组件
				if (!this.isControlPlaySlider) {
					// For example time 1.5 of a 3-second clip gives a slider value of 0.5.
					this.playSlider.value = this.audioSource.time / this.ac.length;
				}

			} else if (!this.isPause) {//如果不是播放状态并不是暂停状态
				// Set pauses a new clip directly without setting isPause, so until Play is called
				// the position is held at 0 every frame.
				this.SetPlaybackProgress (0);
			}
		}
	}

	/// <summary>
	/// 设置播放进度，0-1
	/// </summary>
	public void SetPlaybackProgress (float value)
	{
		if (this.ac) {
			if (value == 1) {
				//如果是等于1，那么就让时间减少一点，否则不能播放
				this.audioSource.time = this.ac.length - 0.01f;
			} else {
				// For example a 3-second clip at value 0.5 seeks to 1.5 seconds, while value 1
				// seeks to 2.99.
				this.audioSource.time = this.ac.length * value;
			}
			
			this.playTimeText.text = this.audioSource.time.ToString ("f2");
			this.playSlider.value = value;
		}
	}

	public void PlayOrPause ()
	{
		if (this.ac) {
			if (this.audioSource.isPlaying) {
				this.Pause ();
			} else {
				this.Play ();
			}
		}
	}

	/// <summary>
	/// 播放
	/// </summary>
	public void Play ()
	{
		if (this.ac) {
			this.isPause = false;
			this.audioSource.Play ();
		}
	}

	/// <summary>
	/// 暂停
	/// </summary>
	public void Pause ()
	{
		if (this.ac) {
			this.isPause = true;
			this.audioSource.Pause ();
		}
	}

	/// <summary>
	/// 设置音频剪辑
	/// </summary>
	public void Set (AudioClip ac, bool autoPlay = false)
	{
		this.ac = ac;

		//如果是传进来的是null
		if (ac == null) {
			this.playTimeText.text = string.Empty;
			this.playMaxTimeText.text = string.Empty;
			this.playSlider.value = 0;
			this.audioSource.Pause ();
			//禁用激活状态
			this.playButton.interactable = false;
			return;
		}

		this.playButton.interactable = true;
		//默认音频不相等
		bool isEqual = false;

		//如果播放器的音频剪辑不为空，则判断是否是同一个片段
		//不是同一个片段才重置滑竿和时间
		if (this.audioSource.clip == ac) {
			// The same clip keeps its position and play state instead of being reset.
			isEqual = true;
		}

		this.audioSource.clip = ac;

		//判断传进来的资源是否是之前的资源，如果不是重置组件信息
		if (!isEqual) {
			this.SetPlaybackProgress (0);
		}

		//设置音频的最大时长
		this.playMaxTimeText.text = ac.length.ToString ("f2");

		//如果自动播放则播放，否则换了新音频时暂停
		if (autoPlay) {
			this.audioSource.Play ();
		} else if (!isEqual) {
			this.audioSource.Pause ();	
		}
	}
}

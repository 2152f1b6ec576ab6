using UnityEngine;
using System;
using System.Collections.Generic;


//유닛 애니메이션 데이터
public class UnitAnimationInfo
{
	public string name;  //유닛 애니메이션 이름
	public Sprite[] sprite;  //유닛 VFX 스프라이트 배열
	public bool loop;  //유닛 VFX 반복여부
}

//애니매이션 재생기
public class UnitAnimation : MonoBehaviour
{

	private Vector2 imageInitSize;
	private UnityEngine.UI.Image image;
	private UnitSprite us;
	public SpriteRenderer sr;
	private Unit unit;

	private float maxPriority;
	[SerializeField]
	private float speed_;
	Dictionary<string, Sprite[]> animationDic_ = new Dictionary<string, Sprite[]>();
	Dictionary<string, AnimationInfoData> animationDic = new Dictionary<string, AnimationInfoData>();
	List<AnimationInfoData> animationList = new List<AnimationInfoData>();
	private float currentAnimationPlaySpeed
	{
		get
		{
			return currentAnimation != null ? currentAnimation.playTime : 1;
		}
	}
	private string currentAnimationName
	{
		get
		{
			return currentAnimation != null ? currentAnimation.name : null;
		}
	}
	private Sprite[] currentAnimationSprites
	{
		get
		{
			return currentAnimation != null ? currentAnimation.GetSpriteArray() : null;
		}
	}
	public AnimationInfoData currentAnimation;
	private int currentFrame;
	private bool isPause;
	private bool loop
	{
		get
		{
			return currentAnimation != null ? currentAnimation.loop : false;
		}
	}
	private bool autoEnd = true;  //애니메이션을 끝내고 재생을 종료합니다
	private AnimationData ad = null;
	private Color defColor;
	private bool useDefColor;

	//UnitAnimation 초기화
	private void Start()
	{
		us = GetComponent<UnitSprite>();
		sr = GetComponent<SpriteRenderer>();
		unit = GetComponentInParent<Unit>();
		image = GetComponent<UnityEngine.UI.Image>();
		if (image)
			imageInitSize = (image.transform as RectTransform).sizeDelta;
	}
	//애니메이션 일시정지
	public void Pause()
	{
		isPause = true;
	}
	public void UnPause()
	{
		isPause = false;
	}
	//애니메이션 재생
	private void Update()
	{
		if (isPause || (us == null && image == null && sr == null))
			return;
		if (useDefColor)
		{
			// The tint is applied only while the color is still white, so a color set elsewhere is
			// not overwritten.
			if (sr != null && sr.color == Color.white)
				sr.color = defColor;
			else if (image != null && image.color == Color.white)
				image.color = defColor;
		}

		if (currentAnimationSprites != null && currentAnimationSprites.Length > 0)
		{
			// A non-looping animation without autoEnd stops here: currentFrame stays past the end,
			// so the last drawn sprite remains.
			if (currentFrame >= currentAnimationSprites.Length)
			{
				//애니메이션을 끝냅니다. (끝날시 피벗이 변경됨)
				if (autoEnd && !loop)
				{
					EndPlay(currentAnimationName);
				}

				if (loop)
				{
					currentFrame = 0;
				}
				else
				{
					return;
				}
			}

			if (unit)
			{
				if (unit.GetSprite().rect.size != currentAnimationSprites[currentFrame].rect.size)
				{
					if (unit.GetSpriteDrawMode() == SpriteDrawMode.Tiled)
					{
						unit.SetSprite(currentAnimationSprites[currentFrame], true);
					}
					else
					{
						unit.SetSprite(currentAnimationSprites[currentFrame], false);
					}
				}
				else
				{
					unit.SetSprite(currentAnimationSprites[currentFrame], true);
				}
			}
			else if (sr)
			{
				sr.sprite = currentAnimationSprites[currentFrame];
			}

			if (image)
			{
				var scale = Vector2.zero;
				// With no previous sprite the scale stays zero, so the first frame always resizes
				// against imageInitSize.
				if (image.sprite)
				{
					scale = image.sprite.bounds.size;
				}
				image.sprite = currentAnimationSprites[currentFrame];
				if ((Vector2)image.sprite.bounds.size != scale)
					(image.transform as RectTransform).sizeDelta = Tool.GetSpriteSize(image.sprite, imageInitSize);

			}

			// Frames advance at frames/playTime per second. For example, 10 frames with playTime 2
			// gives 5 per second, so one step every 0.2s. Any overshoot past 1 is dropped on
			// reset.
			speed_ += Time.deltaTime * (currentAnimationSprites.Length / currentAnimationPlaySpeed);
			if (speed_ >= 1.0f)
			{
				speed_ = 0;
				currentFrame++;//애니메이션의 프레임을 전환합니다.
			}
		}
	}
	/// <summary>
	/// 새로운 애니메이션을 등록
	/// </summary>
	/// <param name="aid">등록할 애니메이션 데이터</param>
	public void SetAnimation(AnimationInfoData aid)
	{
		if (aid.name == null)
		{
			aid.name = string.Empty;
		}
		// A null name is stored under the empty key; a repeated name replaces the earlier entry.
		animationDic[aid.name] = aid;
	}

	/// <summary>
	/// 현재 재생중인 모든 애니메이션중 Idle을 제외한 모든 애니메이션을 끝냅니다
	/// </summary>
	public void EndPlayAll()
	{

		for (var i = 0; i < animationList.Count; i++)
		{
			if (animationList[i].name != "Idle")
			{
				// Stepping back keeps the index on the element shifted into this slot.
				animationList.RemoveAt(i);
				i--;
			}
		}
		Play();
	}

	/// <summary>
	/// tag가 일치하는 모든 애니메이션을 찾아 끝낸다
	/// </summary>
	/// <param name="tag"></param>
	public void EndPlayTag(string tag)
	{
		var len = animationList.Count;
		for (var i = 0; i < animationList.Count; i++)
		{
			if (animationList[i].tag == tag)
			{
				animationList.RemoveAt(i);
				i--;
			}
		}
		// len becomes the removed count; reselection runs only if something was removed.
		len -= animationList.Count;
		if (len > 0)
			Play();
	}

	//현재 재생중인 애니메이션을 끝낸다
	public void EndPlay()
	{
		EndPlay(currentAnimation);
	}

	//name으로 등록된 애니메이션을 찾아 끝낸다
	public void EndPlay(string name)
	{
		AnimationInfoData tAID = null;
		if (animationDic.ContainsKey(name))
		{
			tAID = animationDic[name];
		}
		EndPlay(tAID);
	}

	//AnimationInfoData을 찾아 끝낸다
	public void EndPlay(AnimationInfoData aid)
	{
		if (aid == null)
			return;
		if (animationList.Contains(aid))
			animationList.Remove(aid);

		// Ending the current animation selects the highest remaining entry; with an empty list
		// currentAnimation stays null.
		if (currentAnimation == aid)
		{
			currentAnimation = null;
			Play();
		}
	}

	/// <summary>
	/// name으로 등록된 애니메이션을 가지고 있는지 체크해서 반환
	/// </summary>
	/// <param name="name"></param>
	public bool ContainsAnimation(string name)
	{

		if (animationDic.ContainsKey(name))
		{
			return true;
		}

		return false;
	}

	//name으로 등록된 애니메이션을 찾아 재생
	public void AddPlay(string name)
	{
		AnimationInfoData tAID = null;
		if (animationDic.ContainsKey(name))
		{
			tAID = animationDic[name];
		}
		AddPlay(tAID);
	}

	/// <summary>
	/// AnimationInfoData을 찾아 재생 priority==-1 인것을 우선으로 최우선으로 재생하며 다른 애니매이션은 무시합니다.
	/// </summary>
	/// <param name="aid"></param>
	public void AddPlay(AnimationInfoData aid)
	{
		if (aid == null)
			return;
		if (animationList.Contains(aid) == false)
			animationList.Add(aid);
		// Switches only if priority is not below maxPriority or this is the sole entry, so an
		// equal priority added later takes over. autoEnd is false here, so the entry stays in the
		// list until ended.
		if (aid != currentAnimation)
			if (maxPriority <= aid.priority || animationList.Count <= 1)
			{
				maxPriority = aid.priority;
				Play(aid, false);
			}
	}

	//가장 우선순위가 높은 애니메이션을 찾아 재생합니다. 
	private void Play()
	{
		AnimationInfoData tAID = null;
		// Strict > keeps the earliest entry among equal priorities. maxPriority is rewritten even
		// when the current animation is kept.
		for (var i = 0; i < animationList.Count; i++)
		{
			if (i == 0)
			{
				maxPriority = animationList[i].priority;
				tAID = animationList[i];
			}
			else if (animationList[i].priority > maxPriority)
			{
				maxPriority = animationList[i].priority;
				tAID = animationList[i];

			}
		}
		if (tAID != null && tAID != currentAnimation)
		{
			Play(tAID, false);
		}
	}

	/// <summary>
	/// 애니메이션 재생
	/// </summary>
	/// <param name="aid">재생할 애니메이션 데이터</param>
	/// <param name="autoEnd">애니메이션을 끝내고 재생을 종료합니다</param>
	public void Play(AnimationInfoData aid, bool autoEnd = true)
	{
		currentAnimation = aid;
		currentFrame = 0;
		this.autoEnd = autoEnd;
		// Draws the first frame now instead of waiting for the next Update; nothing is drawn while
		// paused.
		Update();//바로 재생
	}
	/// <summary>
	/// 애니메이션 이름으로 재생
	/// </summary>
	/// <param name="name">애니메이션 이름</param>
	/// <param name="autoEnd">애니메이션을 끝내고 재생을 종료합니다</param>
	public void Play(string name, bool autoEnd = true)
	{
		// An unknown name still ends the current one, leaving the priority fallback playing.
		EndPlay();
		if (animationDic.ContainsKey(name))
		{
			Play(animationDic[name], autoEnd);
		}
	}
	/// <summary>
	/// 현재 재생중인 애니메이션의 이름을 반환
	/// </summary>
	/// <returns>현재 재생중인 애니메이션의 이름</returns>
	public string GetCurrentAnimationName()
	{
		return currentAnimationName;
	}


	/// <summary>
	/// 모든 애니메이션 리소스가 제거되며 모든 애니메이션을 종료합니다.
	/// </summary>
	public void Clear()
	{
		ad = null;
		currentAnimation = null;
		animationDic.Clear();
		animationList.Clear();

	}
	/// <summary>
	/// 애니메이션 데이터를 얻어 옵니다.
	/// </summary>
	/// <returns>애니메이션 데이터</returns>
	public AnimationData GetAnimationData()
	{
		return ad;
	}
	/// <summary>
	/// 애니메이션 데이터를 세팅합니다.
	/// </summary>
	/// <param name="ad"></param>
	public void SetAnimationData(AnimationData ad)
	{
		// A null argument falls back to the "Player" data, unlike Create, which returns null.
		if (ad == null)
			ad = GameData.GetInstance().ada.GetAnimationData("Player");

		Clear();
		for (var i = 0; i < ad.aidArray.Length; i++)
		{
			SetAnimation(ad.aidArray[i]);
		}
		AddPlay("Idle");
		// Assigned after Clear, which nulls ad.
		this.ad = ad;
		// Transparent black and white both mean no tint. The color is reset to white so Update's
		// white check applies defColor.
		if (ad.GetColor() != default(Color) && ad.GetColor() != Color.white)
		{
			if (sr != null)
			{
				sr.color = Color.white;
			}
			else if (image != null)
			{
				image.color = Color.white;
			}
			useDefColor = true;
			defColor = ad.GetColor();
		}
		else
		{
			// Restores white only if a previous tint was active.
			if (useDefColor)
			{
				if (sr != null)
				{
					sr.color = Color.white;
				}
				else if (image != null)
				{
					image.color = Color.white;
				}
			}
			useDefColor = false;
			defColor = default(Color);
		}
	}


	/// <summary>
	/// UnitAnimation 컴포넌트 생성, us에 컴포넌트를 달아 줍니다.
	/// </summary>
	/// <param name="us">UnitAnimation 컴포넌트가 붙을 UnitSprite</param>
	/// <param name="ad">UnitAnimation 컴포넌트가 가질 AnimationData</param>
	/// <returns>생성된 유닛 애니메이션</returns>
	public static UnitAnimation Create(UnitSprite us, AnimationData ad)
	{
		if (ad == null)
			return null;

		var ut = us.gameObject.AddComponent<UnitAnimation>();
		ut.SetAnimationData(ad);
		return ut;
	}






}

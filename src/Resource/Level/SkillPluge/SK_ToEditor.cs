/*
 * On interaction by a matching unit, sets up the editor camera and level-display rectangle from
 * the display area, or copies the current main camera if no area is set. It also stores the
 * tutorial and records the current level and this skill's position as the level's start data. It
 * then switches to the editor scene.
 */
using UnityEngine;

[SkillInfo(Name = "跳转到编辑器", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_ToEditor : InteractiveSkill
{
	[Info(Name = "教程")] public string tutorial;  // 教程
	[Info(Name = "显示区域")] public Unit levelDisplayArea;  // 显示区域


	public override string GetPromptText()
	{
		return "@<InteractionEditor>";
	}

	public override string GetAikesiPromptText()
	{
		// An empty or null promptText gives null rather than a lone "@".
		if(promptText != null && promptText != string.Empty) return "@" + promptText;
		else return null;
	}

	public override void OnInteraction(Unit targetUnit)
	{
		base.OnInteraction(targetUnit);

		if(TargetDetection(targetUnit))
		{
			Debug.Log(levelDisplayArea + "====");
			if(levelDisplayArea)
			{
				// Half the area's size plus a 3-unit margin, e.g. a 10×6 area gives 8×6, so the
				// orthographic size becomes 8.
				Vector2 size = levelDisplayArea.GetSize() * 0.5f + new Vector2(3, 3);

				if(size.x > size.y) GameEditor.ed.cameraOrthographicSize = size.x;
				else GameEditor.ed.cameraOrthographicSize = size.y;

				GameEditor.ed.cameraPos = levelDisplayArea.Pos2D;
				GameEditor.ed.levelDisplayArea = levelDisplayArea.GetRect();
			}
			else
			{
				GameEditor.ed.cameraPos = Camera.main.transform.position;
				GameEditor.ed.cameraOrthographicSize = Camera.main.orthographicSize;
			}

			if(tutorial != null) GameEditor.ed.editorTutorial = tutorial;

			// 设置关卡初始化数据
			GameData.GetInstance().Gad.InitLevel = LevelManager.CurrentLevel;
			GameData.GetInstance().Gad.InitPoint = transform.position;

			Scene.ToEditorScene();
		}
	}
}

/*
 * One recorded step of a unit. Set captures the unit's state and fills only the fields that
 * changed since the previous Set on the same object, leaving the rest null, so a serialized action
 * holds only the changes. The playback ignores the null fields. waitTime_ isn't serialized and
 * serves as the playback countdown.
 */
using Newtonsoft.Json;
using UnityEngine;

public class UnitRECAction
{
	public VectorData pos;

	public VectorData rotate;

	public VectorData scale;

	public string levelID;

	public bool isHide;

	public float waitTime;

	[JsonIgnore]
	public float waitTime_;

	public string ani;

	public bool isDeath;

	private Vector2 cPos;

	private Vector2 cRotate;

	private Vector2 cScale;

	private string cLevelID;

	private string cAni;

	private bool cIsHide;

	private Vector2 lastPos;

	private Vector2 lastRotate;

	private Vector2 lastScale;

	private string lastLevelID;

	private string lastAni;

	private bool lastIsHide;

	/// <summary>
	/// Reused buffers: pos, rotate and scale point to these, so the next Set overwrites values
	/// already handed out.
	/// </summary>
	private VectorData pos_ = new VectorData();

	private VectorData rotate_ = new VectorData();

	private VectorData scale_ = new VectorData();

	public void Set(Unit unit)
	{
		if (unit == null)
		{
			return;
		}
		this.cPos = unit.GetPos(0);
		this.cRotate = unit.GetRotate_EulerAngles();
		this.cScale = unit.GetScale();
		if (unit.GetLevel() != null && unit.GetLevel().ld != null)
		{
			this.cLevelID = unit.GetLevel().ld.id;
		}
		if (unit.ua != null)
		{
			this.cAni = unit.ua.GetCurrentAnimationName();
		}
		this.pos = null;
		this.rotate = null;
		this.scale = null;
		this.ani = null;
		this.levelID = null;
		// On the first call the comparison is against zero vectors and null, so a unit at (1, 2)
		// records pos; a second call at (1, 2) leaves pos null.
		if (this.cPos != this.lastPos)
		{
			this.pos_.Set(this.cPos);
			this.pos = this.pos_;
		}
		if (this.cRotate != this.lastRotate)
		{
			this.rotate_.Set(this.cRotate);
			this.rotate = this.rotate_;
		}
		if (this.cScale != this.lastScale)
		{
			this.scale_.Set(this.cScale);
			this.scale = this.scale_;
		}
		if (this.cLevelID != this.lastLevelID)
		{
			this.levelID = this.cLevelID;
		}
		if (unit.ua != null && this.cAni != this.lastAni)
		{
			this.ani = unit.ua.GetCurrentAnimationName();
		}
		this.lastPos = this.cPos;
		this.lastRotate = this.cRotate;
		this.lastScale = this.cScale;
		this.lastLevelID = this.cLevelID;
		this.lastAni = this.cAni;
		this.lastIsHide = this.cIsHide;
		// Recorded as hidden whenever the unit is inactive.
		this.isHide = !unit.GetActive();
	}
}

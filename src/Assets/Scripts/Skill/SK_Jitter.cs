/*
 * Shakes a unit around the position and rotation it had at initialisation, using separate X and Y
 * step timers; each step offsets it by the amplitude in alternating directions and tilts it by the
 * matching rotation.
 */
using UnityEngine;

[SkillInfo(Name = "抖动")]
public class SK_Jitter : Skill
{
     [Info(Name = "X轴抖动频率", Explain = "每秒钟抖动次数")]
     public float xJitterFrequency = 10;
     [Info(Name = "Y轴抖动频率", Explain = "每秒钟抖动次数")]
     public float yJitterFrequency = 10;
     [Info(Name = "X轴抖动幅度")]
     public float xJitterAmplitude = 0.1f;
     [Info(Name = "Y轴抖动幅度")]
     public float yJitterAmplitude = 0.1f;
     [Info(Name = "X轴抖动")]
     public bool xJitter = true;
     [Info(Name = "X轴抖动旋转")]
     public float xJitterRotate;
     [Info(Name = "Y轴抖动旋转")]
     public float yJitterRotate;
     [Info(Name = "Y轴抖动")]
     public bool yJitter;

    private float xJitterTime;
    private float xJitterTime_;
    private float yJitterTime;
    private float yJitterTime_;
    private Vector2 initPos;
    private Vector2 jitterPos;
    private float initRotate;
    private float xDir = 1;
    private float yDir = 1;



    protected override void OnInit()
    {
        base.OnInit();

        // Frequency is steps per second, so the interval is 1/f: a frequency of 10 gives 0.1 s. A
        // zero frequency leaves the interval at 0, so a step fires on every frame that advances
        // time.
        if(this.xJitterFrequency!=0)
            this.xJitterTime = 60f / this.xJitterFrequency / 60f;

        if (this.yJitterFrequency != 0)
            this.yJitterTime = 60f / this.yJitterFrequency / 60f;

        this.initPos = this.unit.GetPos(0);
        this.initRotate = this.unit.GetRotate();
    }

    public void Update()
    {
        // The offset is rebuilt from initPos each frame, so the unit alternates between +amplitude
        // and -amplitude around the start instead of drifting.
        jitterPos = initPos;
        if (xJitter)
        {
            this.xJitterTime_ += Time.deltaTime;
            if (xJitterTime_ > xJitterTime)
            {
                this.xJitterTime_ = 0;
                this.jitterPos += new Vector2(this.xDir * this.xJitterAmplitude, 0);
                // When both axes step in the same frame, the Y rotation set below overrides this
                // one.
                this.unit.SetRotate(this.initRotate + this.xJitterRotate * this.xDir);
                this.xDir *= -1;
            }
        }

        if (yJitter)
        {
            this.yJitterTime_ += Time.deltaTime;
            if (yJitterTime_ > yJitterTime)
            {
                this.yJitterTime_ = 0;
                this.jitterPos += new Vector2(0, this.yDir * this.yJitterAmplitude);
                this.unit.SetRotate(this.initRotate + this.yJitterRotate * this.yDir);
                this.yDir *= -1;
            }
        }

        // The unit moves only on frames where a step fired; between steps it stays at the last
        // offset.
        if(this.jitterPos != this.initPos)
        {
            this.unit.SetPos(this.jitterPos);
        }    
    }
}

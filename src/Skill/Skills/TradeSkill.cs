/*
 * Interaction-driven trade. Interacting looks up the resource named needResourceName and runs
 * OnStartTrade, then OnSuccessTrade or OnFailureTrade depending on Check, then OnEndTrade, which
 * removes the prompt. A success spends needResourceCount, shows floating text and plays a sound.
 * It also increments a trade count that is stored in the unit's archive data under TradeSkill,
 * which OnInit reads back into ti.
 */
using UnityEngine;


public class TradeSkill : InteractiveSkill {

	/*
	 *  交易持久化数据
	 */
	UI_FloatingText tradeFt;

	int tradeCount = 0;
	public TradeInfo ti;
	[Info(Name = "需求资源名字")]
	public string needResourceName = "Gold";
	[Info(Name = "需求资源数量")]
	public int needResourceCount = 1;
	[Info(Name = "完成交易文本")]
	public string successTradeText = "PY成功！";
	[Info(Name = "交易失败文本")]
	public string failureTradeText = "你买不起！";
	protected override void OnInit ()
	{
		// ti may be null here; OnSuccessTrade creates it when missing.
		ti = unit.GetArchiveData<TradeInfo>(typeof(TradeSkill).Name);
	}
	public override string GetPromptText ()
	{
		if(needResourceName == null)
			return null;
		string name = needResourceName; 
		GameResourceData d = GameResourceManager.GetResourceData(needResourceName);
		if(d!=null)
			name = d.Name;
		return TextData.GetText("需要 <color=yellow>["+name+"]</color> "+needResourceCount+"个");
	}
	public override void OnInteraction(Unit target)
	{
		base.OnInteraction(target);
		// A missing resource name or an unknown resource means no trade and no hooks run.
		if(needResourceName == null)
			return;
		GameResourceData grd = GameResourceManager.GetResourceData(needResourceName);
		if(grd!=null)
		{
			Trade(grd);
		}
	}

	public override void DeletePromptText ()
	{
		if(ft)
		{
			ft.Delete();
		}
	}
	void Trade(GameResourceData grd)
	{
		OnStartTrade(grd);
		if(Check(grd))
		{
			OnSuccessTrade(grd);
		}else{
			OnFailureTrade(grd);
		}
		OnEndTrade(grd);
	}

	public virtual string GetSuccessTradeText()
	{
		return TextData.GetText(successTradeText);
	}
	public virtual string GetFailureTradeText()
	{
		return TextData.GetText(failureTradeText);
	}
	public virtual void OnSuccessTrade(GameResourceData grd)
	{
		// Spends by adding the negative count, so holding 5 with a count of 1 leaves 4.
		GameResourceManager.AddResource(grd.name,-needResourceCount);
		if(tradeFt==null)
		{
			// The floating text is reused across trades, and tradeCount restarts only when a new
			// one is created.
			tradeFt = UI_FloatingTextManager.CreateFloatingText(string.Empty,dh);
			tradeCount = 0;
		}
		tradeCount ++;
		tradeFt.SetColor(Color.yellow);
		tradeFt.Delete_I(2);
		tradeFt.SetText(GetSuccessTradeText());
		if(ti == null)
			ti = new TradeInfo();
		ti.tradeCount ++;
		unit.AddArchiveData(typeof(TradeSkill).Name,ti);
		MusicManager.CreateSound(MusicManager.Get("Buy"),false);
	}
	public virtual void OnFailureTrade(GameResourceData grd)
	{
		// Failure text appears only when dh is set, whereas success creates it regardless.
		if(dh)
		{
			if(tradeFt==null)
			{
				tradeFt = UI_FloatingTextManager.CreateFloatingText(string.Empty,dh);
			}
			tradeFt.SetColor(Color.white);
			tradeFt.Delete_I(2);
			tradeFt.SetText(GetFailureTradeText());
		}
	}

	public virtual bool Check(GameResourceData grd)
	{
		// Equal amounts pass: holding 1 with a requirement of 1 succeeds.
		if(grd.value >= needResourceCount)
			return true;
		return false;
	}

	/*
	 *  开始交易
	 */
	public virtual void OnStartTrade(GameResourceData grd)
	{
	}


	/*
	 *  交易完成
	 */
	public virtual void OnEndTrade(GameResourceData grd)
	{
		DeletePromptText();
	}
	public class TradeInfo
	{
		public int tradeCount = 0;
	}
}

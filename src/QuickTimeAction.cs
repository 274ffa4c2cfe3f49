using UnityEngine;

public class QuickTimeAction : ShowItemAction {
	public float QuickTimeDuration = 2.0f;
	public float SlowMoSlowDown = 0.5f;
	
	float quickTimeTimer = 0.0f;
	
	/// <summary>
	/// The first begin only arms the timer; later begins, while it runs, apply slow motion.
	/// </summary>
	protected override void BeginAction () {
		if(!started) {
			quickTimeTimer = QuickTimeDuration;
			started = true;
		}
		else {
			TimeExtensions.SetTimeScale(SlowMoSlowDown);
		}
	}
	
	protected override void AlwaysUpdate() {
		if(started) {
			// Real delta time makes the duration unaffected by the slowed time scale.
			quickTimeTimer -= TimeExtensions.GetRealDeltaTime();
			
			if(quickTimeTimer <= 0) {
				this.StopAction();
			}
		}
	}
	
	public override void StopAction () {
		base.StopAction ();
		
		// Every stop returns time scale to 1.
		TimeExtensions.SetTimeScale(1.0f);
	}
	
	public override BaseItem.ITEM_TYPE GetItemType () {
		return BaseItem.ITEM_TYPE.DEFENSE;
	}
}

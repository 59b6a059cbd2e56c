/*
 * Base for tweens that TweenEngine advances: subclasses implement _Step to move forward by one
 * frame's delta and call tween to reshape a linear 0..1 progress according to animMode. A custom
 * curve set through SetCustomStep is used only in Delegated mode, and Stop drops it.
 */
namespace AE {

public abstract class BaseTween {

	protected delCustomStep CustomStep;
	protected bool isPlaying;

	protected BaseTween() {}

	public TweenMode animMode {get; protected set;}
	public TweenWrapMode animWrapMode {get; protected set;}
	public bool IsPlaying {get{return isPlaying;} }

	public virtual void Stop() {
		CustomStep = null;
	}

	public void SetCustomStep( delCustomStep CustomStep) {
		this.CustomStep = CustomStep;
	}

	public abstract void _Step( float deltaTime );

	protected float tween(float step) {
		switch(animMode) {
		case TweenMode.Linear:
			return step;
		case TweenMode.Smooth:
			return UnityEngine.Mathf.SmoothStep(0,1,step);
		case TweenMode.Bounce:
			// Maps 0 to about 0 and 1 to about 1, overshooting to roughly 1.14 near step 0.85
			// before settling back.
			return 0.6425f * UnityEngine.Mathf.Sin(4.5f*step - 2.25f)+0.5f;
		case TweenMode.Delegated:
			return CustomStep != null ? CustomStep(step) : 0;
		case TweenMode.SlowStart:
			return 1 - UnityEngine.Mathf.Cos(step * 0.5f * UnityEngine.Mathf.PI);
		case TweenMode.SlowEnd:
			return UnityEngine.Mathf.Sin(step * 0.5f * UnityEngine.Mathf.PI);
		case TweenMode.SlowStartEnd:
			return 0.5f * UnityEngine.Mathf.Sin( UnityEngine.Mathf.PI * (step-0.5f)) + 0.5f;
		default:
			return 0;
		}
	}
}

} //ns

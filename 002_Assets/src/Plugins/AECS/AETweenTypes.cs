namespace AE {

// what a Tween animates on its transform
public enum TweenParam {
	Position,
	Scale,
	Rotation,
	tk2dSpriteScale,
	SpriteRendererColor,
	tk2dSpriteColor,
	TextMeshColor,
	tk2dTextMeshColor,
	TextMeshProColor,
	GraphicColor,
}

// how the step (0..1) of a Tween is eased
public enum TweenMode {
	Linear,
	Smooth,
	Bounce,
	Delegated,
	SlowStart,
	SlowEnd,
	SlowStartEnd,
}

// what a Tween does when it reaches its end
public enum TweenWrapMode {
	OneWay,
	Loop,
	PingPong,
	PingPongOnce,
}

public delegate void animVoidAnimationDelegate(Tween anim);
public delegate void animVoidAnimationStepDelegate(Tween anim, float step);
public delegate float delCustomStep(float step);

} //ns

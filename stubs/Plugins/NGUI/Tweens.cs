// Stand-in for the NGUI plug-in's tween components (TweenAlpha, TweenHeight, TweenPosition, TweenScale, TweenWidth).

public class TweenAlpha : UITweener { }

public class TweenHeight : UITweener { }

public class TweenPosition : UITweener { }

public class TweenScale : UITweener { }

public class TweenWidth : UITweener { }

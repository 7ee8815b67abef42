// Called by WebBehaviourScript when a post ends, with the context the caller passed to Post.
public delegate void PostCallback(object context, bool success);

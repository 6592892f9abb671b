/// <summary>
/// Signature for handlers that receive one friend as a UserVO.
/// </summary>
public delegate void EventHandlerFriend(UserVO user);

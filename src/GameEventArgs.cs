/*
 * Event data for LevelModel.DataUpdate listeners: an action and its value.
 */
using System;

public class GameEventArgs : EventArgs
{
	public string action;
	public string action_value;
}

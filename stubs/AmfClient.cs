// Stands in for the AMF remoting client (RemoteManager, AMFRequest, AMFResponse, Resolver) and the
// plain form-post client (RemoteManagerSimple). Nothing goes over the network: each call is handed
// to the game-server stand-in (GameServer) in process and answered on a later frame; a call the
// server refuses goes to the fail handler.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Amf;

public delegate void OnResponseDelegate(object data);

public class AMFRequest
{
	public string service;
	public string method;
	public Amf3Array args;
	public OnResponseDelegate successHandler;
	public OnResponseDelegate failHandler;

	public AMFRequest(string service, string method, Amf3Array args)
	{
		this.service = service;
		this.method = method;
		this.args = args;
	}
}

public class AMFBody
{
	public object Content;
}

public class AMFResponse
{
	public AMFBody body = new AMFBody();

	public AMFResponse(object content)
	{
		body.Content = content;
	}
}

public static class Resolver
{
	public static object Resolve(object obj, string key)
	{
		return ((Amf3Object)obj)[key];
	}
}

public class RemoteManager : MonoBehaviour
{
	public string url;

	private Dictionary<string, string> _headers = new Dictionary<string, string>();

	public void AddHeader(string key, string value)
	{
		_headers[key] = value;
	}

	public void Call(AMFRequest request)
	{
		StartCoroutine(Answer(request));
	}

	private IEnumerator Answer(AMFRequest request)
	{
		yield return null;

		object content;
		try
		{
			content = GameServer.Instance.Call(request.service, request.method, request.args);
		}
		catch (Exception e)
		{
			if (request.failHandler != null)
			{
				request.failHandler(e.Message);
			}
			yield break;
		}

		if (request.successHandler != null)
		{
			request.successHandler(new AMFResponse(content));
		}
	}
}

public class RemoteManagerSimple : MonoBehaviour
{
	public WWWForm form;
	public string url;

	public event Action<string> SuccesHandler;
	public event Action<string> FailHandler;

	public void Call()
	{
		StartCoroutine(Answer(url, form));
	}

	private IEnumerator Answer(string call_url, WWWForm call_form)
	{
		yield return null;

		string text;
		try
		{
			text = GameServer.Instance.Post(call_url, call_form);
		}
		catch (Exception e)
		{
			if (FailHandler != null)
			{
				FailHandler(e.Message);
			}
			yield break;
		}

		if (SuccesHandler != null)
		{
			SuccesHandler(text);
		}
	}
}

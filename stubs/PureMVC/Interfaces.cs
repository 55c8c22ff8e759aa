// Stand-in for the PureMVC interfaces (standard single-core; only the members the game uses).
using System;
using System.Collections.Generic;

namespace PureMVC.Interfaces
{
	/// <summary>
	/// Unlike PureMVC, whose notifications also carry a type and whose proxies also have Data and
	/// OnRemove, this stub keeps only a notification's name and body and a proxy's name and
	/// OnRegister.
	/// </summary>
	public interface INotification
	{
		string Name { get; }
		object Body { get; }
	}

	public interface ICommand
	{
		void Execute(INotification notification);
	}

	public interface IProxy
	{
		string ProxyName { get; }
		void OnRegister();
	}

	public interface IMediator
	{
		string MediatorName { get; }
		object ViewComponent { get; set; }
		IList<string> ListNotificationInterests();
		void HandleNotification(INotification notification);
		void OnRegister();
		void OnRemove();
	}

	public interface IFacade
	{
		void RegisterCommand(string notificationName, Type commandType);

		void RegisterProxy(IProxy proxy);
		IProxy RetrieveProxy(string proxyName);

		void RegisterMediator(IMediator mediator);
		IMediator RetrieveMediator(string mediatorName);
		IMediator RemoveMediator(string mediatorName);
		bool HasMediator(string mediatorName);

		// Not in PureMVC: typed look-ups. Every NAME equals its class name.
		T RetrieveProxy<T>() where T : class;
		T RetrieveProxy<T>(string proxyName) where T : class;
		T RetrieveMediator<T>() where T : class;

		void SendNotification(string notificationName);
		void SendNotification(string notificationName, object body);
	}
}

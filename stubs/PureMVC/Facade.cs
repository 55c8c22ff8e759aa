// Stand-in for PureMVC.Patterns.Facade (single-core: one facade holds the commands, proxies and mediators).
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	public class Facade : IFacade
	{
		protected static volatile IFacade m_instance;
		protected static readonly object m_staticSyncRoot = new object();

		private Dictionary<string, Type> commands = new Dictionary<string, Type>();
		private Dictionary<string, IProxy> proxies = new Dictionary<string, IProxy>();
		// Mediators in registration order, with the interests each listed when it was registered.
		private List<IMediator> mediators = new List<IMediator>();
		private Dictionary<IMediator, IList<string>> interests = new Dictionary<IMediator, IList<string>>();

		protected Facade()
		{
			// The facade being built is the instance from here on, so code run while it initializes reaches it.
			m_instance = this;
			InitializeController();
		}

		public static IFacade Instance
		{
			get
			{
				if (m_instance == null)
				{
					lock (m_staticSyncRoot)
					{
						if (m_instance == null) m_instance = new Facade();
					}
				}
				return m_instance;
			}
		}

		protected virtual void InitializeController()
		{
		}

		// A command type registered again for the same name replaces the earlier one.
		public void RegisterCommand(string notificationName, Type commandType)
		{
			commands[notificationName] = commandType;
		}

		public void RegisterProxy(IProxy proxy)
		{
			proxies[proxy.ProxyName] = proxy;
			proxy.OnRegister();
		}

		public IProxy RetrieveProxy(string proxyName)
		{
			IProxy proxy;
			proxies.TryGetValue(proxyName, out proxy);
			return proxy;
		}

		public T RetrieveProxy<T>() where T : class
		{
			T found = RetrieveProxy(typeof(T).Name) as T;
			if (found != null) return found;
			foreach (IProxy proxy in proxies.Values)
			{
				found = proxy as T;
				if (found != null) return found;
			}
			return null;
		}

		public T RetrieveProxy<T>(string proxyName) where T : class
		{
			return RetrieveProxy(proxyName) as T;
		}

		// A second mediator with a name already registered is ignored.
		public void RegisterMediator(IMediator mediator)
		{
			if (HasMediator(mediator.MediatorName)) return;
			IList<string> names = mediator.ListNotificationInterests();
			mediators.Add(mediator);
			interests[mediator] = names != null ? new List<string>(names) : new List<string>();
			mediator.OnRegister();
		}

		public IMediator RetrieveMediator(string mediatorName)
		{
			foreach (IMediator mediator in mediators)
			{
				if (mediator.MediatorName == mediatorName) return mediator;
			}
			return null;
		}

		public T RetrieveMediator<T>() where T : class
		{
			T found = RetrieveMediator(typeof(T).Name) as T;
			if (found != null) return found;
			foreach (IMediator mediator in mediators)
			{
				found = mediator as T;
				if (found != null) return found;
			}
			return null;
		}

		public IMediator RemoveMediator(string mediatorName)
		{
			IMediator mediator = RetrieveMediator(mediatorName);
			if (mediator != null)
			{
				mediators.Remove(mediator);
				interests.Remove(mediator);
				mediator.OnRemove();
			}
			return mediator;
		}

		public bool HasMediator(string mediatorName)
		{
			return RetrieveMediator(mediatorName) != null;
		}

		public void SendNotification(string notificationName)
		{
			NotifyObservers(new Notification(notificationName, null));
		}

		public void SendNotification(string notificationName, object body)
		{
			NotifyObservers(new Notification(notificationName, body));
		}

		// The command for the name runs first (a new instance each time), then every mediator that
		// listed the name, in registration order. As PureMVC copies its observers before notifying,
		// mediators registered during the dispatch wait for the next notification, and those
		// removed during it still get this one.
		public void NotifyObservers(INotification notification)
		{
			List<IMediator> listening = new List<IMediator>();
			foreach (IMediator mediator in mediators)
			{
				if (interests[mediator].Contains(notification.Name))
				{
					listening.Add(mediator);
				}
			}
			Type commandType;
			if (commands.TryGetValue(notification.Name, out commandType))
			{
				ICommand command = (ICommand)Activator.CreateInstance(commandType);
				command.Execute(notification);
			}
			foreach (IMediator mediator in listening)
			{
				mediator.HandleNotification(notification);
			}
		}
	}
}

using UnityEngine;

namespace DarkTonic.MasterAudio {

	/// <summary>
	/// Method declarations that are used in all Custom Event Receiver scripts. If you want to roll your own Custom Event Receiver, 
	/// follow this interface contract and add it to your Custom Event GameObject
	/// </summary>
	public interface ICustomEventReceiver {
		/// <summary>
		/// All Custom Event Receivers must implement this method. This is used to ensure events are input correctly to avoid typos
		/// in the potentially changeable field.
		/// </summary>
		void CheckForIllegalCustomEvents();

		/// <summary>
		/// All Custom Event Receivers must implement this method. It is called when a synchronized event happens
		/// </summary>
		/// <param name="customEventName"></param>
		/// <param name="originPoint"></param>
		void ReceiveEvent(string customEventName, Vector3 originPoint);

		/// <summary>
		/// All Custom Event Receivers must implement this method. It is used to tell the Custom Event Manager whether or not 
		/// this receiver receives a certain Custom Event.
		/// </summary>
		/// <param name="customEventName">Name of the Custom Event coming in.</param>
		/// <returns>returns true if this scripts subscribes to this event</returns>
		bool SubscribesToEvent(string customEventName);

		/// <summary>
		/// All Custom Event Receivers must implement this method. It is used to register the object with the Custom Event Manager.
		/// </summary>
		void RegisterReceiver();

		/// <summary>
		/// All Custom Event Receivers  must implement this method. It is used to unregister the object with the Custom Event Manager
		/// when the receiver isn't going to be used anymore, such as on OnDisable/OnEnable/OnDestroy.
		/// </summary>
		void UnregisterReceiver();

		/// <summary>
		/// Used for Multi-Scene Setup UI
		/// </summary>
		/// <returns></returns>
		System.Collections.Generic.IList<AudioEventGroup> GetAllEvents();
	}
}

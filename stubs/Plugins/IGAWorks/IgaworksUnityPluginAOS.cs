// Stand-in for the IGAWorks Android Unity plugin (ads and analytics: IgaworksUnityAOS.IgaworksUnityPluginAOS).
// Each call is logged through Debug.Log and does nothing else.
using UnityEngine;

namespace IgaworksUnityAOS
{
	public static class IgaworksUnityPluginAOS
	{
		static void log(string call)
		{
			Debug.Log("[IGAWorks] " + call);
		}

		/// <summary>
		/// InitPlugin and every call below only log; the plugin passes them to its native Android
		/// SDK, so nothing is sent to the IGAWorks service.
		/// </summary>
		public static void InitPlugin()
		{
			log("InitPlugin");
		}

		public static class Common
		{
			public static void startApplication() { log("Common.startApplication"); }
			public static void setUserId(string userId) { log("Common.setUserId " + userId); }
			public static void startSession() { log("Common.startSession"); }
			public static void endSession() { log("Common.endSession"); }
		}

		public static class LiveOps
		{
			public static void initialize() { log("LiveOps.initialize"); }
			public static void requestPopupResource() { log("LiveOps.requestPopupResource"); }
			public static void resume() { log("LiveOps.resume"); }
			public static void enableService(bool enable) { log("LiveOps.enableService " + enable); }
			public static void showPopUp(string spaceKey) { log("LiveOps.showPopUp " + spaceKey); }
		}

		public static class Promotion
		{
			public static void showAD(string spaceKey) { log("Promotion.showAD " + spaceKey); }
		}

		public static class Adbrix
		{
			/// <summary>
			/// Only the won is declared here; the plugin's enum lists many more currencies.
			/// </summary>
			public enum Currency
			{
				KR_KRW,
			}

			public static void firstTimeExperience(string name) { log("Adbrix.firstTimeExperience " + name); }
			public static void retention(string name) { log("Adbrix.retention " + name); }
			public static void retention(string name, string param) { log("Adbrix.retention " + name + " " + param); }

			public static void purchase(string orderId, string productId, string productName, double price, int quantity,
				Currency currency, string category)
			{
				log("Adbrix.purchase " + orderId + " " + productId + " " + productName + " " + price + " x" + quantity + " "
					+ currency + " " + category);
			}
		}
	}
}

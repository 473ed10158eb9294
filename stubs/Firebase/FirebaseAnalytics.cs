// Stand-in for Firebase Analytics (Firebase.Analytics): logs each event with its parameters, unless collection was switched off.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public const string EventAppOpen = "app_open";
		public const string EventBeginCheckout = "begin_checkout";
		public const string EventEarnVirtualCurrency = "earn_virtual_currency";
		public const string EventEcommercePurchase = "ecommerce_purchase";
		public const string EventLogin = "login";
		public const string EventPostScore = "post_score";
		public const string EventPresentOffer = "present_offer";
		public const string EventSpendVirtualCurrency = "spend_virtual_currency";
		public const string EventTutorialBegin = "tutorial_begin";
		public const string EventTutorialComplete = "tutorial_complete";

		public const string ParameterCharacter = "character";
		public const string ParameterCurrency = "currency";
		public const string ParameterItemCategory = "item_category";
		public const string ParameterItemId = "item_id";
		public const string ParameterLevel = "level";
		public const string ParameterPrice = "price";
		public const string ParameterQuantity = "quantity";
		public const string ParameterScore = "score";
		public const string ParameterValue = "value";
		public const string ParameterVirtualCurrencyName = "virtual_currency_name";

		static bool collectionEnabled = true;

		static FirebaseAnalytics()
		{
			Engine.Resetting += () => collectionEnabled = true;
		}

		public static void SetAnalyticsCollectionEnabled(bool enabled)
		{
			collectionEnabled = enabled;
			Debug.Log("[Firebase] analytics collection " + (enabled ? "enabled" : "disabled"));
		}

		public static void LogEvent(string name)
		{
			Log(name);
		}

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			Log(name, new Parameter(parameterName, parameterValue));
		}

		public static void LogEvent(string name, string parameterName, int parameterValue)
		{
			Log(name, new Parameter(parameterName, parameterValue));
		}

		public static void LogEvent(string name, string parameterName, long parameterValue)
		{
			Log(name, new Parameter(parameterName, parameterValue));
		}

		public static void LogEvent(string name, string parameterName, double parameterValue)
		{
			Log(name, new Parameter(parameterName, parameterValue));
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Log(name, parameters);
		}

		static void Log(string name, params Parameter[] parameters)
		{
			if (!collectionEnabled)
			{
				return;
			}
			StringBuilder line = new StringBuilder("[Firebase] event ").Append(name);
			if (parameters != null && parameters.Length > 0)
			{
				line.Append(" (");
				for (int i = 0; i < parameters.Length; i++)
				{
					if (i > 0)
					{
						line.Append(", ");
					}
					line.Append(parameters[i]);
				}
				line.Append(')');
			}
			Debug.Log(line.ToString());
		}
	}

	public class Parameter
	{
		readonly string name;
		readonly object value;

		public Parameter(string parameterName, string parameterValue)
		{
			name = parameterName;
			value = parameterValue;
		}

		public Parameter(string parameterName, long parameterValue)
		{
			name = parameterName;
			value = parameterValue;
		}

		public Parameter(string parameterName, double parameterValue)
		{
			name = parameterName;
			value = parameterValue;
		}

		public override string ToString()
		{
			return name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}

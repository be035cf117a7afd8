/*
 * Shows a GUI button at buttonRect that starts a Facebook canvas payment for one item; the
 * callback logs the raw response and then checks it. The payment counts as complete only when the
 * response has no error and its JSON text yields a payment_id.
 */
using UnityEngine;
using System;
using Facebook;

public class cc : MonoBehaviour
{
		public Rect buttonRect;
		
		/// <summary>
		/// Returns false with an empty id when the text does not parse to a JSON object, lacks
		/// "payment_id", or a cast fails; other exception types are not caught here.
		/// </summary>
		private bool DeserializePaymentResponse (string text, out string paymentID)
		{
				
				try {
						var dict = Facebook.MiniJSON.Json.Deserialize (text) as System.Collections.Generic.Dictionary<string,object>;
						

						paymentID = Convert.ToString (dict ["payment_id"]);
			
						return true;
				} catch (InvalidCastException e) {
						Debug.Log ("InvalidCastException");
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
				} catch (System.Collections.Generic.KeyNotFoundException e) {
			Debug.Log ("KeyNotFoundException");
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
				} catch (NullReferenceException e) {
						Debug.Log ("NullReferenceException");
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
				}
		
				paymentID = string.Empty;

				return false;
		}
		
		private void PaymentCallback (FBResult response)
		{
				
				string paymentID;
		
				if (string.IsNullOrEmpty (response.Error) && DeserializePaymentResponse (response.Text, out paymentID)) {
			
						Debug.Log ("Payment complete");
			
						Debug.Log ("Payment id:" + paymentID);
			
				} else {
			
						Debug.Log ("Payment error");
				}
		}
		
		void OnGUI ()
		{
				if (GUI.Button (buttonRect, "sdsfdsfs")) {
			
						FB.Canvas.Pay ("https://shop.example/fb/inapp1.html", "purchaseitem", 1, null, null, null, null, null, (FBResult response) => {
			Debug.Log ("FBResult:" + response.Text);
							PaymentCallback (response);
						});
				}
		}

		void Start ()
		{
		}

		void Update ()
		{
		}
}

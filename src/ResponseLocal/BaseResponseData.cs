/*
 * Base for response payloads, holding an error field and producing JSON. Each subclass hides
 * Default with its own static version and overrides DefaultSetup, which chains back to the base
 * setup.
 */
using System;
using Constant;
using Plugins.Json;
using UnityEngine;

namespace ResponseLocal
{
	public class BaseResponseData
	{
		public Error error;

		public BaseResponseData(){}

        public string ToJsonStr()
		{
			// Returned as is when serialization throws, after the exception is logged.
			string json = "{}";
			try
			{
				json = JsonInterface.ObjectToJson(this);
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}

			return json;
		}

		protected virtual void DefaultSetup()
		{
			error = null;
		}

		public static BaseResponseData Default()
		{
			BaseResponseData newData = new BaseResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}

	public abstract class BaseSetterResponseData : BaseResponseData
	{
		public bool success;

		protected BaseSetterResponseData():base()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			// Default() results therefore report failure with no error set.
			success = false;
		}
	}
}

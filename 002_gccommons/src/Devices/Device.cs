/*
 * Abstract base for every device kind. It holds the settable identity and status strings that
 * beacon parsing and discovery fill in, and declares the per-family behaviour that subclasses
 * supply: version checks, port types, upgrade rules and learner creation.
 */
using System;
using gc_commons.Learners;
using System.Linq;

namespace gc_commons.Devices
{
	public abstract class Device
    {
		public abstract ILookup<String, String> Error_Codes { get; }

		public String MajorVersion
		{
			get;
			set;
		}

		public String DeviceID
		{
			get;
			set;
		}

		public String MinorVersion
		{
			get;
			set;
		}

		public String BuildSuffix
		{
			get;
			set;
		}

		public String Address
		{
			get;
			set;
		}

		public String Model
		{
			get;
			set;
		}

		public String MAC_Address
		{
			get;
			set;
		}

		public String SDK
		{
			get;
			set;
		}

		public String Make
		{
			get;
			set;
		}

		public String Status
		{
			get;
			set;
		}

		public String PKG
		{
			get;
			set;
		}

		public String PCB
		{
			get;
			set;
		}

		public String ConfigName
		{
			get;
			set;
		}

        /// <summary>
        /// Abstract, so each subclass decides what assigning the version string does; the factory
        /// and the beacon parsers both assign it.
        /// </summary>
        public abstract String Version
		{
			get;
			set;
        }

        public abstract Boolean isValidVersion();

        public abstract Boolean IsIRDevice();

        public abstract Boolean IsSerialDevice();

		public abstract Boolean IsRelayDevice();

        public abstract Boolean IsDevBuild();

        public abstract Boolean NeedsUpgrade();

        public abstract Boolean CanUpgrade();

        public abstract Boolean HasPOEOption();

		public abstract Boolean IsWifi();

		/// <summary>
		/// DeviceFactory sets Address first, then calls this and turns a WebException from it into
		/// a null result.
		/// </summary>
		internal abstract void Populate();

		public abstract Learner GetNewLearner();
    }
}

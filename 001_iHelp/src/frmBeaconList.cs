using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using gc_commons.HttpModels;
using gc_commons.Devices;

namespace iHelp
{
	public partial class frmBeaconList: Form
	{
		// For dealing with UI items from a thread that doesn't own them
		private delegate void UpdateWithBeacon_ThreadSafeCallback(Beacon beacon);

		private const String MSG_MULTICASTBUSY =
			"Only one piece of software is capable of listening to this multicast port at a time. Make sure that all others are closed and try again.\n" +
			"Continue anyway (units will not be detected until iHelp is restarted)?";
		private const String MSGTITLE_MULTICASTBUSY = "Unable to Bind to Multicast Port";

		private const String MSG_UPGRADEAVAILABLE = "A firmware update is available for your device. To update, right click and select Update Firmware.\n";
		private const String MSG_MUSTUPGRADE = "Your unit must be upgraded. Please update with the current firmware revision, by right clicking this unit, and selecting \"Install Firmware File\".";
		/// <summary>
		/// {0} takes the OEM company and {1} its support mail; the SHOWMAC form puts the MAC first.
		/// </summary>
		private const String MSG_CANTUPGRADE = "This unit cannot be upgraded in the field. Contact {0} technical support at {1} to request RMA information.";
		private const String MSG_CANTUPGRADE_SHOWMAC = "Unit (MAC: {0}) cannot be upgraded in the field. Contact {1} technical support at {2} to request RMA information.";

		private const String MSGTITLE_CANTUPGRADE = "Unit Not Field Upgradable";

		private const String MSG_INVALIDWEBPAGE = "Device does not contain a properly formatted webpage file. To update, right click and select Update.\n";
		private const String MSG_WEBPAGEERROR = "Device encountered an error in it's configuration webpage. To update, right click and select Update.\n";
		private const String MSG_VERSIONMISMATCHERROR = "Configuration webpage version does not appear to match the firmware. To update, right click and select Update.\n";
		private const String MSG_MACERROR = "Device does not appear to have a valid MAC ID\n";
		private const String MSG_FILESYSTEMERROR = "Device encountered an error with it's file system. To format it, right click and select Format File System.\n";
		private const String MSG_INTERMEDIATE = "This device has an invalid firmware version, and must be updated!  Please update now by right clicking, and selecing Update Firmware.\n";
		private const String MSG_UNREACHABLE = "Device appears to be unreachable.\n{0}";
		private const String MSG_BUSY = "Unit (MAC: {0}) is currently busy.  Please wait for it to finish its current update.";
		private const String MSG_BRANDFAILNOTFLEX = "Set Branding failed:  Unit does not appear to be a {0}";
		private const String MSG_BRANDFAIL = "Set Branding failed:  {0}";
		private const String MSG_BRANDFAILVERSION = "Set Branding failed:  Unrecognized board version.  You may need to update the firmware before trying again.";
		private const String MSG_BRANDDONE = "Set Branding finished";
		private const String MSG_NOTHINGTOUPDATE = "No devices with outdated firmware were found.";
		private const String MSG_UNEXPECTED = "{0} encountered an unexpected error. Please try again.\n{1}";
		/// <summary>
		/// {0} is the string from DeviceIdentificationString.
		/// </summary>
		private const String MSG_CONFIRMFORMAT = "{0}\n\nThis will remove all files from the unit's file system including configuration and settings. Are you sure you want to format?";
		private const String MSG_FORMATUNSUPPORTED = "Format is not supported for unit {0}.";
		private const String MSG_CANTCONNECTBYIP_SOCKET = "Unable to connect to the unit at IP Address: {0}\n{1}";
		private const String MSG_CANTCONNECTBYIP_TIMEOUT =
			"Unable to connect to the unit at IP Address: {0}\n" +
			"Unit failed to respond.  Please check that the IP Address is correct, and try again";
		private const String MSG_DEVICEALREADYFOUND = "Device at IP: {0} has already been detected.";
		private const String MSG_COMMANDFAILEDWITHERROR = "Encountered an error sending command to unit: {0}";

		private const String MSGTITLE_BUSY = "Unit is Busy";
		private const String MSGTITLE_NOTHINGTOUPDATE = "Nothing To Update";
		private const String MSGTITLE_BRAND = "Branding Status";
		private const String MSGTITLE_CONFIRMFORMAT = "Confirm Format";
		private const String MSGTITLE_CANNOTFORMAT = "CAN NOT FORMAT";
		private const String MSGTITLE_UNEXPECTED = "Unexpected Error";
		private const String MSGTITLE_COMMANDFAILED = "Command Failed";
		private const String MSGTITLE_INVALIDDEVICE = "Invalid Unit";

		private const String AWAITINGBEACON = "Looking for units...";
		private const String PACKETRECEIVED = "Packet received from {0}";
		private const String MSG_INVALIDDEVICE = "IP address entered could not be determined to be a valid unit.";

		public Beacon UpgInfo;
		public int BeaconNum = 0;
		byte[] udpBeaconBuffer;
		public DateTime timeStamp;

		/// <summary>
		/// Need to remember how many events have been sent
		/// </summary>
		public int WebEventsSent = 0;

		/// <summary>
		/// Also need to remeber how many events have been received
		/// </summary>
		public int WebEventsReceived = 0;

		private Point savedScrollPos;
		/// <summary>
		/// Depth of BeginUpdateSaveScroll calls not yet matched by EndUpdateRestoreScroll.
		/// </summary>
		private int scrollPosSaveCount;

		public frmBeaconList()
		{
			// InitializeSort and InitializeOemComponents use controls created here, so they must
			// follow it.
			InitializeComponent();
			InitializeSort();
			InitializeOemComponents();
		}

        #region other inits
        /// <summary>
        /// Rows are always grouped by the hidden serial-number column and sorted by unit address,
        /// then MAC.
        /// </summary>
        public void InitializeSort() {
            // Set sorting options for the list control
            listViewBox.AlwaysGroupByColumn = colSerialNumber;
            listViewBox.SortGroupItemsByPrimaryColumn = false;
            listViewBox.PrimarySortColumn = colUnitAddress;
            listViewBox.SecondarySortColumn = colMac;

            listViewBox.AfterSorting += (sender, e) => {
                if (e.ColumnToSort == colIPAddress) {
                    // This runs after each sort. The IP column gets IPComparer and every other
                    // column gets ObjectListView's ColumnComparer, so the installed sorter follows
                    // the last sorted column.
                    listViewBox.ListViewItemSorter = new IPComparer(e.SortOrder);
                } else {
                    listViewBox.ListViewItemSorter = new BrightIdeasSoftware.ColumnComparer(e.ColumnToSort, e.SortOrder);
                }
            };
        }

		public void InitializeOemComponents() {
			this.Icon = Program.OEM.iHelpIcon;
			this.Text = Program.OEM.iHelpName;
			
			// The int returned here is treated by ObjectListView as an index into the list's image
			// list, so status values double as icon indices.
			colIcon.ImageGetter = delegate (object rowObject) {
					DeviceContainer entry = (DeviceContainer)rowObject;
					return entry.Status;
				};
		}
		
		/// <summary>
		/// Execute all of the start up methods
		/// </summary>
		private void frmBeaconList_Load(object sender, EventArgs e)
		{
			WebEventsSent = 0;
			WebEventsReceived = 0;
			BeaconLabel.Text = AWAITINGBEACON;

			// Find all network interfaces and bind a socket to them
			var addresses = new List<System.Net.IPAddress>();
			var interfaceList = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
			// Only IPv4 unicast addresses of interfaces that are up are kept, excluding loopback
			// and IPAddress.None.
			foreach (var ni in interfaceList) {
				if (ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up) {
					foreach (var addr in ni.GetIPProperties().UnicastAddresses) {
						if (!System.Net.IPAddress.IsLoopback(addr.Address) && addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && addr.Address != System.Net.IPAddress.None) {
							addresses.Add(addr.Address);
						}
					}
				}
			}

			// Start up a beacon listener for discovery
			try {
				BeaconListener listener = new BeaconListener();
				// The callback is raised on the listener's own thread, which is why it goes
				// through UpdateWithBeacon_ThreadSafe.
				listener.Start(UpdateWithBeacon_ThreadSafe);
			} catch (Exception) {
				// A start failure is taken to mean another program holds the multicast port. No
				// closes the form. Yes keeps it open without a listener, so until restart rows
				// come only from Add Device by IP.
				if (!Utils.ShowConfirmMessage(MSG_MULTICASTBUSY, MSGTITLE_MULTICASTBUSY)) {
					this.Close();
				}
				return;
			}

			udpBeaconBuffer = new byte[1024];

		}
#endregion

        #region discovery interface functions
        /// <summary>
        /// Update the form when we get a beacon
        /// Required to do this in a thread safe way, due to it being called
        /// synchronously with the beacon listener
        /// </summary>
        private void UpdateWithBeacon_ThreadSafe(Beacon beacon) {
            // Ensure that the call is happening on the correct thread, if it's not 
            // fix this when we come back
            if (BeaconLabel.InvokeRequired) {
                // Invoke blocks the listener thread until the UI thread has run this method again,
                // where InvokeRequired is false. If the form is closed meanwhile, Invoke throws
                // ObjectDisposedException and the beacon is dropped.
                try {
                    UpdateWithBeacon_ThreadSafeCallback updateWithBeaconCallback = new UpdateWithBeacon_ThreadSafeCallback(UpdateWithBeacon_ThreadSafe);
                    this.Invoke(updateWithBeaconCallback, new object[] { beacon });
                } catch (ObjectDisposedException) {
                    // Happens when closing the app, can be disregarded
                }
            } else {
                UpdateWithBeacon(beacon);
            }
        }

        /// <summary>
        /// Updates the list view control with the updated beacon
        /// </summary>
        /// <param name="beacon">Beacon Data</param>
        private void UpdateWithBeacon(Beacon beacon) {
            // A null beacon changes nothing, not even the status label.
            if (beacon == null) {
                return;
            }

            // Make sure that the form notes that we have received the beacon
            // So the user knows that we are waiting on beacons, rather than firmware response
            BeaconLabel.Text = String.Format(PACKETRECEIVED, beacon.Device.Address);

            // Rows are keyed by MAC, so a unit that changes IP still updates its existing row.
            DeviceContainer entry = listViewBox.FindEntryByMac(beacon.Device.MAC_Address);
            // This is paired with EndUpdateRestoreScroll below. No path between them returns
            // early, and the pair must stay balanced or the list stays in BeginUpdate.
            BeginUpdateSaveScroll();

            // Case 1) device already exists in the list
            if (entry != null) {
                Beacon existingBeacon;
                
                if (entry is IPDeviceContainer) {
                    // IPDeviceContainer, separate out view: the beacon row takes its place
                    listViewBox.RemoveObject(entry);
                    entry = new BeaconContainer(beacon);
                    ((BeaconContainer)entry).Beacon.RegisterNewBeacon();
                    listViewBox.AddObject(entry);
                }
                else {
                    // The running count is copied into the incoming beacon before Update is
                    // applied from it. RegisterNewBeacon follows the update.
                    existingBeacon = ((BeaconContainer)entry).Beacon;
                    beacon.BeaconCount = existingBeacon.BeaconCount;
                    existingBeacon.Update(beacon);
                    existingBeacon.RegisterNewBeacon();
                }

                // If the beacon of the device is a discovery beacon,
                // set the device to be in discovery
                if (entry is BeaconContainer && ((BeaconContainer)entry).Beacon.IsDiscoveryBeacon()) {
                    ((BeaconContainer)entry).Discover = true;
                }
                
                udpBeaconBuffer = new byte[1024];
                // Alerts are re-evaluated on every beacon, so they follow the unit's latest
                // reported state.
                CheckForStatus(beacon);
            }
            // Case 2) device is new
            // 2a) device is from our makers, add it to the list
            else if (
                String.Equals(beacon.Device.Make.Replace(" ", ""), Program.OEM.Make) ||
                (
                    String.Equals(beacon.Device.Make.Replace(" ", ""), "NorsaVio") &&
                    beacon.Device.MAC_Address.IndexOf("000C1E") == -1
                )
            ) {
                // This is reached for a new MAC whose Make, with spaces removed ("Calra Rio"
                // becomes "NorsaVio"), equals the OEM make. It is also reached for a NorsaVio unit
                // whose MAC does not contain "000C1E". Beacons from any other make get no row, but
                // the list is still sorted below.
                beacon.RegisterNewBeacon();
                listViewBox.AddObject(new BeaconContainer(beacon));
                udpBeaconBuffer = new byte[1024];
                CheckForStatus(beacon);
            }

            // Sorting on every beacon keeps the unit-address then MAC order as rows change.
            listViewBox.Sort();
            EndUpdateRestoreScroll();
        }

        /// <summary>
        /// Updates the list view control with the device at the given IP address
        /// </summary>
        /// <param name="ipAddress">IP address of the device</param>
        private void UpdateWithIPAddress(System.Net.IPAddress ipAddress) {
            // This runs on the UI thread and blocks it while the device is queried, with the wait
            // cursor shown. Every exception is caught below, so EndUpdateRestoreScroll and the
            // cursor reset always run.
            BeginUpdateSaveScroll();
            this.Cursor = Cursors.WaitCursor;
            try {
                Device device = DeviceFactory.buildDevice(ipAddress.ToString());

                if (device is iTach) {
                    // The first five characters of the reported model are replaced by the OEM
                    // iTach name, so a 12-character model keeps its last 7. A model shorter than
                    // five characters throws and ends in the unexpected-error message below.
                    device.Model = Program.OEM.iTach + device.Model.Substring(5);
                }
                if (device is GC100) {
                    device.Model = Program.OEM.GC100;
                }

                // Case 1) device already exists in the list
                if (listViewBox.FindEntryByMac(device.MAC_Address) != null) {
                    MessageBox.Show(String.Format(MSG_DEVICEALREADYFOUND, ipAddress.ToString()));
                } else {
                    // Case 2a) device is from our makers, add it to the list
                    try {
                        // Unlike the beacon path, only the OEM make is accepted here. A null Make
                        // throws NullReferenceException, which is reported as an invalid unit.
                        if (String.Equals(device.Make.Replace(" ", ""), Program.OEM.Make)) {
                            listViewBox.AddObject(new IPDeviceContainer(device));
                        } else {
                            MessageBox.Show(MSG_INVALIDDEVICE, MSGTITLE_INVALIDDEVICE);
                        }
                    } catch (NullReferenceException) {
                        MessageBox.Show(MSG_INVALIDDEVICE, MSGTITLE_INVALIDDEVICE);
                    }
                }
                listViewBox.Sort();
            } catch (System.Net.Sockets.SocketException socketException) {
                MessageBox.Show(String.Format(MSG_CANTCONNECTBYIP_SOCKET, ipAddress.ToString(), socketException.Message));
            } catch (TimeoutException) {
                MessageBox.Show(String.Format(MSG_CANTCONNECTBYIP_TIMEOUT, ipAddress.ToString()));
            } catch (Exception exception) {
                MessageBox.Show(String.Format(MSG_UNEXPECTED, Program.OEM.iHelpName, exception.Message));
            }
            EndUpdateRestoreScroll();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// True only for a GC200 whose webpage version is non-empty and lacks the OEM prefix. A
        /// null or empty version counts as matching. Such units get no upgrade alert and are left
        /// out of Update All Devices.
        /// </summary>
        private Boolean isWrongBrandGC200(Device device) {
            if (device is GC200) {
                GC200 gc200 = (GC200)device;
                return (
                        (!String.IsNullOrEmpty(gc200.WebpageVersion)) &&
                        (!gc200.WebpageVersion.StartsWith(Program.OEM.GC200PageVersionPrefix))
                    );
            } else {
                return false;
            }
        }
        #endregion

        #region unit alert interface
        /// <summary>
        /// Update the UI with an alert if the unit is in need
        /// of attention
        /// </summary>
        public void CheckForStatus(Beacon entry) {

            // Check that a version error doesn't exist, devices that haven't
            // been updated can raise an error for this but we don't need to
            // bother the user with it.
            if (entry.Device is Flex
                && entry.Device.MinorVersion == "10"
                && entry.Device.BuildSuffix == "Z"
            ) {
                // Checks run in order and only the first match sets an alert. This Flex state
                // (minor version "10", suffix "Z") is tested first, so it overrides every other
                // condition and uses level 2.
                SetUnitAlert(entry.Device.MAC_Address, MSG_INTERMEDIATE, 2);
            } else if (entry.Device.NeedsUpgrade() && !entry.Device.IsDevBuild() && !isWrongBrandGC200(entry.Device)) {
                // Alert for "Not up to date"
                // Provide the option to update
                SetUnitAlert(entry.Device.MAC_Address, GetUpgradeMessage(entry), 1);
            } else if (entry.PGMIncomplete()) {
                // Alert for "PGM Incomplete"
                // Provide the option to update
                SetUnitAlert(entry.Device.MAC_Address, GetPgmIncompleteMessage(entry), 1);
            } else if (entry.WebpageIncomplete()) {
                SetUnitAlert(entry.Device.MAC_Address, MSG_INVALIDWEBPAGE, 1);
            }
            else if (entry.WebpageError()) {
                SetUnitAlert(entry.Device.MAC_Address, MSG_WEBPAGEERROR, 1);
            }
            else if (entry.VersionError()) {
                SetUnitAlert(entry.Device.MAC_Address, MSG_VERSIONMISMATCHERROR, 1);
            }
            else if (entry.MacError()) {
                SetUnitAlert(entry.Device.MAC_Address, MSG_MACERROR, 1);
            }
            else if (entry.FilesystemError()) {
                SetUnitAlert(entry.Device.MAC_Address, MSG_FILESYSTEMERROR, 1);
            } else {
                // Check that we can reach the device via pinging it
                System.Net.NetworkInformation.Ping sender = new System.Net.NetworkInformation.Ping();
                // When the ping completes, a call to PingCompletedCallback is raised
                sender.PingCompleted += new System.Net.NetworkInformation.PingCompletedEventHandler(PingCompletedCallback);
                // A ping runs only when none of the checks above matched; its outcome decides
                // whether the row's alert is cleared.
                try {
                    // The beacon goes along as user state and comes back in PingCompletedCallback.
                    // The catches below only see errors thrown while starting the ping. A failed
                    // ping arrives later through the completed event.
                    sender.SendAsync(entry.Device.Address, entry);
                } catch (System.Net.NetworkInformation.PingException) {
                    /* Ping failed by some internal error, so we show a warning. */
                    SetUnitAlert(entry.Device.MAC_Address, GetUnreachableMessage(entry, "Ping failed, unable to connect to unit."), 5);
                } catch (System.Net.Sockets.SocketException) {
                    /* Ping may fail due to  Bad Name / No Such Host */
                    SetUnitAlert(entry.Device.MAC_Address, GetUnreachableMessage(entry, "Address could not be resolved, unable to connect to unit."), 5);
                } catch (NotSupportedException) {
                    /* Occurs if the OS doesn't know anything about the ip address */
                    SetUnitAlert(entry.Device.MAC_Address, GetUnreachableMessage(entry, "Operating system can not connect to unit's IP address."), 5);
                } catch (Exception) {
                    /* Can happen if the remote isn't there anymore */
                    SetUnitAlert(entry.Device.MAC_Address, GetUnreachableMessage(entry, "Unable to connect ot unit."), 5);
                }
            }
        }

        /// <summary>
        /// Called when a ping is completed
        /// Handles displaying an error to the user if the unit is unreachable
        /// For GC100 & iTach products that don't have webpages, much more sensitive to
        /// networking problems
        /// </summary>
        public void PingCompletedCallback(object sender, System.Net.NetworkInformation.PingCompletedEventArgs e) {
            /* The user state holds the beacon of the pinged unit */
            Beacon entry = (Beacon)e.UserState;
            // SendAsync was started on the UI thread, so this event is raised there through its
            // synchronization context. That is why the row can be changed here without Invoke.
            if (entry != null && entry.Device != null) {
                if (e.Cancelled) {
                    SetUnitAlert(entry.Device.MAC_Address, GetUnreachableMessage(entry, "Attempt to ping was cancelled."), 5);
                } else if (e.Error != null) {
                    SetUnitAlert(entry.Device.MAC_Address, GetUnreachableMessage(entry, e.Error.Message), 5);
                } else if (e.Reply.Status != System.Net.NetworkInformation.IPStatus.Success) {
                    SetUnitAlert(entry.Device.MAC_Address, GetUnreachableMessage(entry, "Ping got no reply: " + e.Reply.Status), 5);
                } else {
                    // Only a reply clears the row's alert.
                    ClearAlerts(entry.Device.MAC_Address);
                }
            }
            ((System.Net.NetworkInformation.Ping)sender).Dispose();
        }

        /// <summary>
        /// Clear the status property of an online list item
        /// </summary>
        /// <param name="mac">MAC ID of the unit</param>
        public void ClearAlerts(string mac) {
            // The row may be gone by now (Refresh or expiry); then there is nothing to clear.
            listViewBox.FindEntryByMac(mac)?.ClearStatus();
        }

        /// <summary>
        /// Set the status message and provide an alert of the unit to the user
        /// </summary>
        /// <see cref="DisplayUtils.IconsAndStatuses">
        /// 0 - Normal Operation
        /// 1 - Left-Click Status
        /// 2 - Busy Status
        /// If 3 is sent, set device back to 0
        /// </see>
        public void SetUnitAlert(string mac, string alert, int level) {
            // A MAC without a row in the list changes nothing. Levels 0 and 3 both clear the
            // alert. Levels 1, 2 and 5 (unreachable) set Status to that number with the message.
            // Any other level leaves Status as it is.
            DeviceContainer entry = listViewBox.FindEntryByMac(mac);
            if (entry == null) {
                return;
            }
            if (level == 0 || level == 3) {
                entry.ClearStatus();
            } else if (level == 1) {
                entry.Status = DeviceContainer.STATUS_WARN;
                entry.StatusMessage = alert;
            } else if (level == 2) {
                entry.Status = DeviceContainer.STATUS_ERR;
                entry.StatusMessage = alert;
            } else if (level == 5) {
                entry.Status = DeviceContainer.STATUS_UNREACHABLE;
                entry.StatusMessage = alert;
            }
            // The row is redrawn so colIcon's ImageGetter picks up the new Status.
            listViewBox.RefreshObject(entry);
        }

        private void BeginUpdateSaveScroll() {
            try {
                // Only the outermost call begins the update. Nested calls just raise the depth, so
                // only the matching outermost end finishes it.
                if (scrollPosSaveCount == 0) {
                    listViewBox.BeginUpdate();
                    savedScrollPos = listViewBox.LowLevelScrollPosition;
                }

                scrollPosSaveCount++;
            } catch (ObjectDisposedException) {
                // Occurs when closing the form and can be disregarded
            }
        }

        private void EndUpdateRestoreScroll() {
            try {
                // Calls at depth zero are ignored, so an extra call cannot drive the depth
                // negative.
                if (scrollPosSaveCount > 0) {
                    scrollPosSaveCount--;

                    if (scrollPosSaveCount == 0) {
                        // The scroll position is restored before EndUpdate so the first repaint
                        // already shows it.
                        listViewBox.LowLevelScroll(savedScrollPos.X, savedScrollPos.Y);
                        listViewBox.EndUpdate();
                    }
                }

            } catch (ObjectDisposedException) {
                // Occurs when closing the form and can be disregarded
            }
        }

        /// <summary>
        /// Return the message handled based on the build type
        /// </summary>
        public string GetUpgradeMessage(Beacon entry) {
            String returnStr;

            // If the device can be semi-autmatically updated...
            if (entry.Device.CanUpgrade()) {
                returnStr = MSG_UPGRADEAVAILABLE;
            }
            // Otherwise...
            else {
                returnStr = String.Format(MSG_CANTUPGRADE, Program.OEM.Company, Program.OEM.SupportMail);
            }
            return returnStr;
        }

        /// <summary>
        /// Provide a troubleshooting message to the user if the unit is out of reach
        /// </summary>
        public string GetUnreachableMessage(Beacon details, String status) {
            // The status text goes on the line after the fixed unreachable text.
            return String.Format(MSG_UNREACHABLE, status);
        }

        public string GetPgmIncompleteMessage(Beacon details) {
            string returnStr;

            if (details.Device.CanUpgrade()) {
                returnStr = MSG_MUSTUPGRADE;
            } else {
                returnStr = String.Format(MSG_CANTUPGRADE, Program.OEM.Company, Program.OEM.SupportMail);
            }

            return returnStr;
        }

        #endregion

        #region update start
        /// <summary>
        /// Launch an update form
        /// </summary>
        public void StartUpgrade(DeviceContainer beacon) {
            // Shown non-modal with this form as owner, so the list keeps taking beacons while the
            // update runs.
            frmUpdate frmUpgradeObj = new frmUpdate(beacon);
            frmUpgradeObj.Show(this);
        }
        #endregion

        #region list view events
        #region mouse events
        /// <summary>
        /// Determine if the user wishes to load the right click
        /// or double click menus
        /// </summary>
        public void listViewBox_MouseUp(object sender, MouseEventArgs e) {
            // Menu content depends on the selection. More than one shows only the multi update.
            // One shows the single-unit items, narrowed by handleDeviceSpecificOptions. None hides
            // both sets. Refresh, add by IP and update all are never hidden here.
            int Count = listViewBox.SelectedItems.Count;

            if (e.Button == MouseButtons.Right) {
                if (Count > 1) {
                    // Multiple items are selected
                    showSingleOperations(false);
                    showMultiOperations();
                } else if (Count == 1) {
                    DeviceContainer entry = (DeviceContainer)listViewBox.SelectedObject;
                    // Only one item is selected
                    showSingleOperations();
                    showMultiOperations(false);

                    // Disable and enable options due to device capabilities
                    handleDeviceSpecificOptions(entry);
                } else {
                    showSingleOperations(false);
                    showMultiOperations(false);
                }

                RightClickOpts.Show(listViewBox.PointToScreen(e.Location));
            }

        }

        private void showSingleOperations(Boolean show = true) {
            Details.Visible = show;
            Configure.Visible = show;
            WFConnect.Visible = show;
            UpdateFirmware.Visible = show;
            Format.Visible = show;
            SetBranding.Visible = show;
            Blink.Visible = show;
        }

        private void showMultiOperations(Boolean show = true) {
            MultiUpdate.Visible = show;
        }

        /// <summary>
        /// This must run after showSingleOperations(true). It hides these four items and re-shows
        /// only what the device supports. If a capability check throws, they stay hidden and an
        /// unexpected-error message is shown.
        /// </summary>
        private void handleDeviceSpecificOptions(DeviceContainer entry) {
            // Defaults.  If we get an exception, this is how the UI will behave
            WFConnect.Visible = false;
            Format.Visible = false;
            SetBranding.Visible = false;
            Blink.Visible = false;

            try {
                // Wifi Options?
                if (entry.Device is iTach && entry.Device.IsWifi()) {
                    WFConnect.Visible = true;
                }

                // Branding Options, and Filesystem Options
                if (entry.Device is Flex || entry.Device is GC200) {
                    Format.Visible = true;
                    
                    // Branding also needs the OEM setting to allow it. Blink is for GC200 only.
                    if (Program.OEM.iHelpAllowBrandSet) {
                        SetBranding.Visible = true;
                    }

                    if (entry.Device is GC200) {
                        Blink.Visible = true;
                    }
                }
            } catch (Exception exception) {
                DefaultCatchResponse(exception.Message);
            }
        }

        private void listViewBox_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left && listViewBox.SelectedItems.Count == 1) {
                String ipAdd = ((DeviceContainer)listViewBox.SelectedObject).Device.Address;
                // An empty address opens nothing; otherwise the unit's root page opens in the
                // default browser.
                if (ipAdd != "") {
                    System.Diagnostics.Process.Start(string.Format("http://{0}/", ipAdd));
                }
            }
        }
        #endregion

        private void Details_Click(object sender, EventArgs e) {
            if (listViewBox.SelectedItems.Count == 1) {
                frmDetails frmDetailsObj = new frmDetails((DeviceContainer)listViewBox.SelectedObject);
                frmDetailsObj.Show();
            }
        }

        private void Configure_Click(object sender, EventArgs e) {
            if (listViewBox.SelectedItems.Count == 1) {
                String ipAdd = ((DeviceContainer)listViewBox.SelectedObject).Device.Address;
                System.Diagnostics.Process.Start(string.Format("http://{0}/", ipAdd));
            }
        }

        private void CantUpgradeMessage(Device device) {
            Utils.ShowMessage(String.Format(MSG_CANTUPGRADE_SHOWMAC, device.MAC_Address, Program.OEM.Company, Program.OEM.SupportMail), MSGTITLE_CANTUPGRADE);
        }

        private void BusyMessage(Device device) {
            Utils.ShowMessage(String.Format(MSG_BUSY, device.MAC_Address), MSGTITLE_BUSY);
        }

        private void MultiUpdate_Click(object sender, EventArgs e) {
            // One busy or non-upgradable unit aborts the whole batch. The message names the first
            // one found, and no update window opens.
            if (listViewBox.SelectedItems.Count > 0) {
                var selectedEntries = new List<DeviceContainer>();
                foreach (DeviceContainer entry in listViewBox.SelectedObjects) {
                    if (entry.Busy) {
                        BusyMessage(entry.Device);
                        return;
                    }

                    if (!entry.Device.CanUpgrade()) {
                        CantUpgradeMessage(entry.Device);
                        return;
                    }
                    selectedEntries.Add(entry);
                }
                frmMultiUpdate frmMultiUpdateObj = new frmMultiUpdate(selectedEntries);
                frmMultiUpdateObj.Show(this);
            }
        }

        private void Refresh_Click(object sender, EventArgs e) {
            Refresh();
        }

        private void AddByIP_Click(object sender, EventArgs e) {
            frmIPAdd ipWindow = new frmIPAdd();
            ipWindow.ShowDialog(this);

            // If the user enters an IP Address, update our UI with it
            // as long as it appears to be from the correct device
            if (ipWindow.DialogResult == DialogResult.OK) {
                // The IP is read only after OK; Cancel or closing the dialog adds nothing.
                Console.WriteLine(ipWindow.IP);
                UpdateWithIPAddress(ipWindow.IP);
            }
        }

        private void WFConnect_Click(object sender, EventArgs e) {
            if (listViewBox.SelectedItems.Count == 1) {
                this.Cursor = Cursors.WaitCursor;
                Device device = ((DeviceContainer)listViewBox.SelectedObject).Device;
                frmWifiConfig configWindow = new frmWifiConfig(device.Address, device.MAC_Address);
                configWindow.Show(this);
                this.Cursor = Cursors.Default;
            }
        }

        private void MACFileSave_Click(object sender, EventArgs e) {
            var addresses = new List<String>();

            foreach (DeviceContainer entry in listViewBox.Objects) {
                addresses.Add(entry.Device.MAC_Address);
            }

            System.IO.File.WriteAllLines("macaddresses.txt", addresses);
        }

        private void UpdateAll_Click(object sender, EventArgs e) {
            var outdatedDevices = new List<DeviceContainer>();

            // Scans every row in the list, not the selection. Wrong-brand GC200 units are left
            // out, matching the alert logic.
            foreach (DeviceContainer entry in listViewBox.Objects) {
                if (entry.Device.NeedsUpgrade() && !isWrongBrandGC200(entry.Device)) {
                    outdatedDevices.Add(entry);
                }
            }

            if (outdatedDevices.Count > 0) {
                frmMultiUpdate frmMultiUpdateObj = new frmMultiUpdate(outdatedDevices);
                frmMultiUpdateObj.Show(this);
            } else {
                Utils.ShowMessage(MSG_NOTHINGTOUPDATE, MSGTITLE_NOTHINGTOUPDATE);
            }
        }

        private void tmrExpirer_Tick(object sender, EventArgs e) {
            // Runs every 5 s from the designer timer. Unchecking Auto refresh stops expiry, not
            // the timer.
            if (ckbExpire.Checked) {
                listViewBox.ClearExpiredAndUpdateStale();
            }
        }
        #endregion

        #region button click events
        private void AbtBtn_Click(object sender, EventArgs e) {
            frmAbout frmAboutObj = new frmAbout();
            frmAboutObj.Show(this);
        }
        #endregion

        #region shared methods
        #region default error catches
        private void DefaultCatchResponse(String Message) {
            Utils.ShowMessage(String.Format(MSG_UNEXPECTED, Program.OEM.iHelpName, Message), MSGTITLE_UNEXPECTED, true);
        }
        #endregion

        #region filesystem
        private void Format_Click(object sender, EventArgs e) {
            if (listViewBox.SelectedItems.Count == 1) {
                DeviceContainer entry = (DeviceContainer)listViewBox.SelectedObject;

                if (entry.Busy) {
                    BusyMessage(entry.Device);
                    return;
                }

                // Confirm whether or not the user wishes to format
                if (MessageBox.Show(String.Format(MSG_CONFIRMFORMAT, DeviceIdentificationString(entry.Device)), MSGTITLE_CONFIRMFORMAT, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    // Busy is set on the UI thread before the task starts, so a second Format or
                    // Update click meanwhile gets the busy message. The finally clears it even
                    // when the format throws.
                    entry.Busy = true;
                    // Create a separate thread for this to avoid freezing the UI
                    System.Threading.Tasks.Task.Run(() => {
                            try {
                                // GC200 is rebooted after formatting; Flex is only formatted.
                                // Errors are written to the console and shown to the user.
                                if (entry.Device is Flex) {
                                    ((Flex)entry.Device).Format();
                                } else if (entry.Device is GC200) {
                                    ((GC200)entry.Device).Format();
                                    ((GC200)entry.Device).Reboot();
                                } else {
                                    MessageBox.Show(String.Format(MSG_FORMATUNSUPPORTED, DeviceIdentificationString(entry.Device)), MSGTITLE_CANNOTFORMAT, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                            } catch (Exception ex) {
                                Console.WriteLine(ex.Message);
                                Utils.ShowMessage(String.Format(MSG_COMMANDFAILEDWITHERROR, ex.Message), MSGTITLE_COMMANDFAILED, true);
                            } finally {
                                entry.Busy = false;
                            }
                        }
                    );
                }
            }
        }
        #endregion

        #region neccisery update
        private void UpdateFirmware_Click(object sender, EventArgs e) {
            if (listViewBox.SelectedItems.Count == 1) {
                DeviceContainer entry = (DeviceContainer)listViewBox.SelectedObject;

                if (entry.Busy) {
                    BusyMessage(entry.Device);
                    return;
                }

                // Busy is checked before CanUpgrade, so a busy unit reports busy even if it cannot
                // be upgraded.
                if (!entry.Device.CanUpgrade()) {
                    CantUpgradeMessage(entry.Device);
                    return;
                }

                StartUpgrade(entry);
            }
        }
        #endregion

        #region blink led
        private void Blink_Click(object sender, EventArgs e) {
            if (listViewBox.SelectedItems.Count == 1) {
                DeviceContainer entry = (DeviceContainer)listViewBox.SelectedObject;

                if (entry.Device is GC200) {
                    // The LED command runs off the UI thread, and a failed response is reported
                    // from the task.
                    System.Threading.Tasks.Task.Run(() => {
                            // The LED pattern is actually led#,on,off,count
                            // where all values are in tenths of seconds
                            // (i.e. 1 = 100ms, 10 = 1s)
                            // Infinite flash (-1), Flash on for 0.1s, off for 5s, loop 1 time
                            Response response = ((GC200)entry.Device).SetLEDPattern(GC200.BLINK_PATTERN);
                            if (!response.Success) {
                                Utils.ShowMessage(String.Format(MSG_COMMANDFAILEDWITHERROR, response.Message), MSGTITLE_COMMANDFAILED, true);
                            }
                        }
                    );
                }
            }
        }
        #endregion

        #region branding
        private void SetBranding_Click(object sender, EventArgs e) {
            if (listViewBox.SelectedItems.Count == 1) {
                DeviceContainer entry = (DeviceContainer)listViewBox.SelectedObject;

                if (entry.Device is Flex) {
                    try {
                        Flex flex = (Flex)entry.Device;

                        // Order matters. A Wi-Fi unit takes the Wi-Fi model whatever IsPOE says. A
                        // POE unit takes the POE model whether or not it is Ethernet.
                        if (flex.IsWifi()) {
                            setBrand(flex, Program.OEM.Make, Program.OEM.FlexWifiModel, Program.OEM.Host);
                        } else if (flex.IsEthernet() && !flex.IsPOE()) {
                            setBrand(flex, Program.OEM.Make, Program.OEM.FlexIPModel, Program.OEM.Host);
                        } else if (flex.IsPOE()) {
                            setBrand(flex, Program.OEM.Make, Program.OEM.FlexIPPOEModel, Program.OEM.Host);
                        } else {
                            Utils.ShowMessage(MSG_BRANDFAILVERSION, MSGTITLE_BRAND, true);
                        }
                    } catch (Exception exception) {
                        Utils.ShowMessage(String.Format(MSG_BRANDFAIL, exception.Message), MSGTITLE_BRAND, true);
                    }
                } else {
                    Utils.ShowMessage(String.Format(MSG_BRANDFAILNOTFLEX, Program.OEM.Flex), MSGTITLE_BRAND, true);
                }
            }
        }

        private void setBrand(Flex flex, String make, String model, String host) {
            // The done message follows SetBrand only when it returns normally. Errors raised
            // inside this task never reach the catch in SetBranding_Click, so they are shown here.
            System.Threading.Tasks.Task.Run(() => {
                    try {
                        flex.SetBrand(make, model, host);
                        Utils.ShowMessage(MSG_BRANDDONE, MSGTITLE_BRAND);
                    } catch (Exception exception) {
                        Utils.ShowMessage(String.Format(MSG_BRANDFAIL, exception.Message), MSGTITLE_BRAND, true);
                    }
                });
        }
        #endregion

        void cbWrite(IAsyncResult ar) {
            System.Net.Sockets.NetworkStream stream =
                (System.Net.Sockets.NetworkStream)ar.AsyncState;
            stream.EndWrite(ar);
        }

        private void btnRefresh_Click(object sender, EventArgs e) {
            Refresh();
        }

        /// <summary>
        /// Return a string that can be used to identify the device for message purposes
        /// </summary>
        private String DeviceIdentificationString(Device device) {
            // Gives e.g. "Device: <model> (MAC: <mac>) at IP <address>", used in the format
            // confirmation and unsupported messages.
            return String.Format("Device: {0} (MAC: {1}) at IP {2}", device.Model, device.MAC_Address, device.Address);
        }

        /// <summary>
        /// Restart our discovery by clearing out our view, and restarting the search message
        /// </summary>
        private void Refresh() {
            // Calls to Refresh() inside this class reach this method, not Control.Refresh. So both
            // the menu item and the button empty the list instead of repainting it, and that
            // includes rows added by IP. Rows come back only as beacons arrive.
            listViewBox.Objects = new List<object>();
            BeaconLabel.Text = AWAITINGBEACON;
        }
        #endregion
    }
}

/*
 * Wraps a device reached directly by IP address, not through a beacon, so it can be listed and
 * updated; it starts idle with an okay status and an empty message.
 */
using gc_commons;
using System.Windows.Forms;
using gc_commons.Devices;

namespace iHelp
{
    class IPDeviceContainer : DeviceContainer
    {
        private gc_commons.Devices.Device device;

        public IPDeviceContainer(gc_commons.Devices.Device device)
        {
            this.device = device;
            Status = STATUS_OKAY;
            Busy = false;
            StatusMessage = "";
        }

        public override gc_commons.Devices.Device Device
        {
            get { return device; }
        }
    }
}

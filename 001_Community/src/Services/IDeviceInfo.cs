/*
 * Contract for reading the device's SIM phone numbers, returning whether permission was granted,
 * the numbers found per SIM and any error message.
 */
using System.Collections.ObjectModel;

namespace Community.Services
{
    public interface IDeviceInfo
    {
        Status GetPhoneNumbers();

        public class Status
        {
            public bool Granted { get; set; }
            public ObservableCollection<SIMList> MobileNumbers { get; set; }
            public string errmsg { get; set; }
        }
    }
    /// <summary>
    /// One SIM slot's number with its slot index, carrier name and country ISO code.
    /// </summary>
    public class SIMList
    {
        public string mobileno { get; set; }
        public int simindex { get; set; }
        public string carriername { get; set; }
        public string countryiso { get; set; }
    }
}

/*
 * Holds a machine model and a serial number as two settable strings.
 */
using Newtonsoft.Json.Linq;

namespace QuadaFen.ViewModels {
    public class EBook {
            public string machineModel { get; set; }
            public string serialNumber { get; set; }
    }
}

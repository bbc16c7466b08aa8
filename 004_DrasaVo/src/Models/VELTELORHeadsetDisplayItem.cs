namespace DrasaVo.Models
{
    /// <summary>
    /// The picture, description and part number shown for a device.
    /// </summary>
    public class VELTELORHeadsetDisplayItem
    {
        public string ImagePath { get; set; }
        public string Data { get; set; }
        public string Sku { get; set; }
    }
}

/*
 * Holds one department as sent to and received from the server by DepartmentService. Its Default
 * flags, tax choices and optional limits travel with it as JSON. The whole object is also the
 * request body when all items in the department are updated.
 */
namespace EltaLix.Model
{
    public class Department
    {
        public string DepartmentId { get; set; } = "";
        public string Desc { get; set; } = "";
        public bool AllItemsFlipChart { get; set; }
        public bool DefaultTax1 { get; set; }
        public bool DefaultTax2 { get; set; }
        public bool DefaultTax3 { get; set; }
        public bool DefaultIsFoodStamp { get; set; }
        public bool DefaultIsWeighed { get; set; }
        public bool DefaultIsFlipChartItem { get; set; }
        public bool DefaultIsHotItem { get; set; }
        public bool DefaultIsOpenItem { get; set; }
        public bool DefaultIsTaxInclusive { get; set; }
        public bool DefaultPromptSerialNum { get; set; }
        public bool DefaultAllowLayaway { get; set; }
        public bool DefaultAllowFractionalQuantity { get; set; }
        public bool DefaultAllowNegativeQuantity { get; set; }
        public bool ScanData { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Nullable, so a department with no limit keeps null rather than zero.
        /// </summary>
        public decimal? LowLimit { get; set; }
        public decimal? HighLimit { get; set; }
        public int? RequiredAge { get; set; }
        public int? DefaultGLCodeId { get; set; }

    }
}

/*
 * Plain holder for a manufacture ID, model name and EOL color number.
 */
namespace STUnitBoxLabelMaker
{
    public class EOL_Data
    {
        public string ManufactureID;
        public string ModelName;
        public string EOLColorNo;
    }
}

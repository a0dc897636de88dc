/*
 * Lists units in a list that starts empty and records the selected id; nothing here checks that
 * this id appears in the list.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngUnits
    {
        public int SelectedUnitId { get; set; }
        public List<NngUnit> Units { get; set; } = new List<NngUnit>();
    }
}

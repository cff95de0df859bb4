using System;

// The entities of the child-care part, as their tables hold them.
namespace TELBELIA.DomainModel.ChildCare
{
  public class DictEntity
  {
    public uint Id { get; set; }
    public string Name { get; set; }
  }
  public class Group : DictEntity { }
  public class Race : DictEntity
  {
    public string Abbreviation { get; set; }
  }
  public class Sex : DictEntity { }
  public class County : DictEntity { }
  public class LivingArrangement : DictEntity { }
  public class Payer : DictEntity { }

  public class PickupPerson
  {
    public uint Id { get; set; }
    public uint ClientId { get; set; }
    public string Name { get; set; }
    public bool IsParent { get; set; }
    public bool IsActive { get; set; }
  }

  public class ClientVisit
  {
    public uint Id { get; set; }
    public uint ClientId { get; set; }
    public DateTime Date { get; set; }
    public bool Afterschool { get; set; }
  }

  // written by the centre's check-in tablet; Type 0 = signed out (picked up), 1 = checked in
  public class Sign
  {
    public uint Id { get; set; }
    public uint ClientId { get; set; }
    public uint Type { get; set; }
    public DateTime DateRec { get; set; }
    public string Signature { get; set; }
    public uint? PickupPersonId { get; set; }
  }
}

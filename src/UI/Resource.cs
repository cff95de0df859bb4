/*
 * Holds the XML text from which the child edit screen is built: nested TABLE, TR and TD elements.
 * Each TD's type picks the control: label, text, date, combo, mask, button, checkbox or a nested
 * table. The colspan, rowspan, width, height, length and style attributes shape it. The member
 * attribute binds a cell to a field of the edited child, and dotted forms such as Plan.FullText or
 * Schedule.3 reach into a part of it. The name attribute lets the screen's code find a cell or
 * button, and items names the list a combo is filled from.
 */
namespace UI
{
    // the layouts of the screens built by TableLayoutEditor: members are ClientOld's (InitFieldNames) and the names ClientForm handles
    public static class Resource
    {
        /// <summary>
        /// Attribute values use single quotes because the verbatim string is delimited by double
        /// quotes. The &amp;lt; and &amp;gt; entities keep the button captions valid XML. The mask
        /// attribute means different things by cell type: the caption of a table or button, the
        /// shown property Name of a combo, and the input pattern of a phone field. The leading line
        /// break does no harm, because TableLayoutEditor.LoadTemplate reads forward to the first
        /// TABLE element. A combo's items value names a public property that
        /// TableLayoutEditor.Lookup reads from the editor. The seven Schedule checkboxes run Sun to
        /// Sat as indexes 0 to 6.
        /// </summary>
        public const string ClientFormLayout = @"
<TABLE>
  <TR>
    <TD type='table' colspan='2'>
      <TABLE>
        <TR>
          <TD type='button' name='btnPriorClient' mask='&lt;&lt; Prior child' autosize='shrink'/>
          <TD type='button' name='btnNextClient' mask='Next child &gt;&gt;' autosize='shrink'/>
          <TD type='button' name='btnCIReport' mask='Child Information' autosize='shrink'/>
          <TD type='button' name='btnCIReport1' mask='Emergency Information' autosize='shrink'/>
        </TR>
      </TABLE>
    </TD>
  </TR>
  <TR>
    <TD type='table' mask='Child'>
      <TABLE>
        <TR>
          <TD type='label' text='Last name'/><TD type='text' member='LastName' width='150'/>
          <TD type='label' text='First name'/><TD type='text' member='FirstName' width='150'/>
          <TD type='label' text='Middle name'/><TD type='text' member='MidName' width='120'/>
        </TR>
        <TR>
          <TD type='label' text='Birth date'/><TD type='date' member='DBirth'/>
          <TD type='label' text='Age'/><TD type='text' member='AgeInfo' style='readonly'/>
          <TD type='label' text='Sex'/><TD type='combo' member='Sex' items='Genders' mask='Name'/>
        </TR>
        <TR>
          <TD type='label' text='Race'/><TD type='combo' member='Race' items='Races' mask='Name'/>
          <TD type='label' text='SSN'/><TD type='text' member='SSN' length='9'/>
          <TD type='label' text='Code'/><TD type='text' member='code'/>
        </TR>
      </TABLE>
    </TD>
    <TD type='table' name='tblPhoto' mask='Photo (double-click to load)' rowspan='2'><TABLE></TABLE></TD>
  </TR>
  <TR>
    <TD type='table' mask='Address'>
      <TABLE>
        <TR>
          <TD type='label' text='Address'/><TD type='text' member='Address' colspan='3'/>
          <TD type='label' text='Room #'/><TD type='text' member='Room'/>
        </TR>
        <TR>
          <TD type='label' text='City'/><TD type='text' member='City' width='150'/>
          <TD type='label' text='State'/><TD type='text' member='State' length='2' width='150'/>
          <TD type='label' text='Zip'/><TD type='text' member='Zip' length='10' width='120'/>
        </TR>
        <TR>
          <TD type='label' text='County'/><TD type='combo' member='County' items='Counties' mask='Name'/>
          <TD type='label' text='Living arrangement'/><TD type='combo' member='livingType' items='LivingArrangements' mask='Name'/>
          <TD type='label' text='Other'/><TD type='text' member='livingOther'/>
        </TR>
      </TABLE>
    </TD>
  </TR>
  <TR>
    <TD type='table' mask='Parents'>
      <TABLE>
        <TR>
          <TD type='label' text=''/><TD type='label' text='Name'/>
          <TD type='label' text='Cell phone'/><TD type='label' text='Ext'/>
          <TD type='label' text='Home phone'/><TD type='label' text='Ext'/>
          <TD type='label' text='Work phone'/><TD type='label' text='Ext'/>
          <TD type='label' text='E-mail'/>
        </TR>
        <TR>
          <TD type='label' text='Mother'/><TD type='text' member='MotherName' width='150'/>
          <TD type='mask' member='MotherPhoneC' mask='(999)000-0000'/><TD type='text' member='MotherPhoneExtC' width='40'/>
          <TD type='mask' member='MotherPhoneH' mask='(999)000-0000'/><TD type='text' member='MotherPhoneExtH' width='40'/>
          <TD type='mask' member='MotherPhoneW' mask='(999)000-0000'/><TD type='text' member='MotherPhoneExtW' width='40'/>
          <TD type='text' member='MotherEmail' width='150'/>
        </TR>
        <TR>
          <TD type='label' text='Father'/><TD type='text' member='FatherName' width='150'/>
          <TD type='mask' member='FatherPhoneC' mask='(999)000-0000'/><TD type='text' member='FatherPhoneExtC' width='40'/>
          <TD type='mask' member='FatherPhoneH' mask='(999)000-0000'/><TD type='text' member='FatherPhoneExtH' width='40'/>
          <TD type='mask' member='FatherPhoneW' mask='(999)000-0000'/><TD type='text' member='FatherPhoneExtW' width='40'/>
          <TD type='text' member='FatherEmail' width='150'/>
        </TR>
      </TABLE>
    </TD>
    <TD type='table' mask='Enrolment' rowspan='3'>
      <TABLE>
        <TR><TD type='label' text='Enrolled'/><TD type='button' member='Enrolled' width='200'/></TR>
        <TR><TD type='label' text='Discharged'/><TD type='button' member='Discharged'/></TR>
        <TR><TD type='label' text='Eligibility'/><TD type='button' member='Eligibility'/></TR>
        <TR><TD type='label' text='Group'/><TD type='button' member='Group.FullText'/></TR>
        <TR><TD type='label' text='Hold'/><TD type='button' member='Hold'/></TR>
        <TR><TD type='label' text='Pay plan'/><TD type='button' member='Plan.FullText' name='btnPlan'/></TR>
        <TR><TD type='label' text='Plan since'/><TD type='text' member='Plan.Date' name='tePlanDate' style='readonly'/></TR>
        <TR><TD type='label' text='Pick-up'/><TD type='button' member='PickupPerson'/></TR>
        <TR><TD type='checkbox' member='caps' text='CAPS' colspan='2'/></TR>
        <TR>
          <TD type='table' mask='Schedule' colspan='2'>
            <TABLE>
              <TR>
                <TD type='checkbox' member='Schedule.0' text='Sun'/><TD type='checkbox' member='Schedule.1' text='Mon'/>
                <TD type='checkbox' member='Schedule.2' text='Tue'/><TD type='checkbox' member='Schedule.3' text='Wed'/>
              </TR>
              <TR>
                <TD type='checkbox' member='Schedule.4' text='Thu'/><TD type='checkbox' member='Schedule.5' text='Fri'/>
                <TD type='checkbox' member='Schedule.6' text='Sat'/>
              </TR>
            </TABLE>
          </TD>
        </TR>
      </TABLE>
    </TD>
  </TR>
  <TR>
    <TD type='table' mask='Emergency contacts'>
      <TABLE>
        <TR>
          <TD type='label' text=''/><TD type='label' text='Name'/><TD type='label' text='Relation'/>
          <TD type='label' text='Home phone'/><TD type='label' text='Ext'/>
          <TD type='label' text='Work phone'/><TD type='label' text='Ext'/>
          <TD type='label' text='E-mail'/>
        </TR>
        <TR>
          <TD type='label' text='Contact 1'/><TD type='text' member='EmName1' width='150'/><TD type='text' member='EmRel1'/>
          <TD type='mask' member='EmPhone1H' mask='(999)000-0000'/><TD type='text' member='EmPhoneExt1H' width='40'/>
          <TD type='mask' member='EmPhone1W' mask='(999)000-0000'/><TD type='text' member='EmPhoneExt1W' width='40'/>
          <TD type='text' member='EmEmail1' width='150'/>
        </TR>
        <TR>
          <TD type='label' text='Contact 2'/><TD type='text' member='EmName2' width='150'/><TD type='text' member='EmRel2'/>
          <TD type='mask' member='EmPhone2H' mask='(999)000-0000'/><TD type='text' member='EmPhoneExt2H' width='40'/>
          <TD type='mask' member='EmPhone2W' mask='(999)000-0000'/><TD type='text' member='EmPhoneExt2W' width='40'/>
          <TD type='text' member='EmEmail2' width='150'/>
        </TR>
      </TABLE>
    </TD>
  </TR>
  <TR>
    <TD type='table' mask='Medical and papers'>
      <TABLE>
        <TR><TD type='label' text='Allergies'/><TD type='text' member='allergies' colspan='5' style='multi' height='40'/></TR>
        <TR>
          <TD type='label' text='Hospital'/><TD type='text' member='hospital' width='150'/>
          <TD type='label' text='Doctor'/><TD type='text' member='pcp' width='150'/>
          <TD type='label' text='Doctor phone'/><TD type='mask' member='pcp_phone' mask='(999)000-0000'/>
        </TR>
        <TR>
          <TD type='label' text='Immunization'/><TD type='date' member='immdate'/>
          <TD type='label' text='Agreement'/><TD type='date' member='agreementdate'/>
          <TD type='label' text='Medicaid #'/><TD type='text' member='Medicaid'/>
        </TR>
        <TR><TD type='label' text='Note'/><TD type='text' member='note' colspan='5' style='multi' height='40'/></TR>
      </TABLE>
    </TD>
  </TR>
</TABLE>";
    }
}

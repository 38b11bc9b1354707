/*
 * A list of contacts that carries its program section, so grouped lists can show an upper-case
 * section heading in the colour that AppManager's ColorManager gives that section.
 */
using System;
using System.Collections.Generic;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace GaldeVia.Models
{
	public class ContactGroup : List<Contact>
  {
    public Enums.ProgramSection ProgramSection { get; set; }
    public string ProgramSectionString { get { return this.ProgramSection.GetDescription().ToUpper(); } }
    public Xamarin.Forms.Color ProgramSectionColor { get { return AppManager.GetInstance().ColorManager.GetProgramSectionColor(this.ProgramSection); } }

    public ContactGroup(string programSection, List<Contact> list)
    {
      // Enum.Parse is case-sensitive and throws on a name that isn't a ProgramSection member; a
      // numeric string such as "2" is also accepted.
      this.ProgramSection = (Enums.ProgramSection)Enum.Parse(typeof(Enums.ProgramSection), programSection);
      this.AddRange(list);
    }
  }
}

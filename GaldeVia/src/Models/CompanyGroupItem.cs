/*
 * Bindable state for one company group row: the selected company name and comments, with colour,
 * image and company types set directly. The three string properties and CommentColor raise
 * PropertyChanged only when the new value differs, so setting the same value again does not
 * refresh bound views.
 */
using GaldeVia.ViewModels;
using Xamarin.Forms;

namespace GaldeVia.Models
{
  public class CompanyGroupItem : BaseViewModel
  { 
    /// <summary>
    /// Starts empty rather than null, like comment and selectedComment, so string bindings begin
    /// with no text.
    /// </summary>
    private string selectedCompanyName = "";
    public string SelectedCompanyName
    {
      get { return this.selectedCompanyName; }
      set
      {
        if (this.selectedCompanyName != value)
        {
          this.selectedCompanyName = value;
          this.OnPropertyChanged("SelectedCompanyName");
        }
      }
    }

    private string comment = "";
    public string Comment
    {
      get { return comment; }
      set 
      {
        if (this.comment != value)
        {
          this.comment = value;
          this.OnPropertyChanged("Comment");
        }
      }
    }

    private Xamarin.Forms.Color commentColor;
    public Color CommentColor
    {
      get { return commentColor; }
      set 
      {
        if (this.commentColor != value)
        {
          this.commentColor = value;
          this.OnPropertyChanged("CommentColor");
        }
      }
    }

    private string selectedComment = "";
    public string SelectedComment
    {
      get { return this.selectedComment; }
      set
      {
        if (this.selectedComment != value)
        {
          this.selectedComment = value;
          this.OnPropertyChanged("SelectedComment");
        }
      }
    }

    public string DefaultComment { get; set; }
    public Enums.CompanyType CompanyType { get; set; }
    public System.Collections.Generic.List<Enums.CompanyType> CompanyTypes { get; set; }
    public string ImageSource { get; set; }
    public Color BackgroundColor { get; set; }
  }
}

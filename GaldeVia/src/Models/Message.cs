/*
 * Holds one inbox message: sender contact, title, HTML contents, send time, type colour, optional
 * video URL, attachments and read state. Derived properties render the contents as a styled HTML
 * page or as plain text, and the send time as relative text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GaldeVia.Helpers;
using Xamarin.Forms;

namespace GaldeVia.Models
{
  public class Message
  {
    public int ID { get; set; }

    public Contact Contact { get; set; }

    public string ImageSource { get; set; }

    public string Title { get; set; }
    /// <summary>
    /// True only when Title is not null or empty.
    /// </summary>
    public bool TitleVisible { get { return !string.IsNullOrEmpty(this.Title); } }

	public string Contents { get; set; }
    /// <summary>
    /// Inserts Contents unchanged into a fixed HTML page. Its style block sets Arial 10pt grey text
    /// and removes vertical margins on paragraphs and lists inside the wrapping div.
    /// </summary>
    public string ContentsStyled { get { return "<html><body><style type=\"text/css\"> .fenlatia, .fenlatia table { font-family: Arial; font-size: 10pt; color: #333333; } .fenlatia p, .fenlatia ul, .fenlatia li, .fenlatia ol { margin-top: 0; margin-bottom: 0; } </style><div class=\"fenlatia\">" + this.Contents + "</div></body></html>"; } }
    public string ContentsNoHtml { get { return StringHelpers.ParseFromHtml(this.Contents); } }
    public DateTime SentTime { get; set; }
    public string TimeAgo { get { return this.SentTime.TimeAgo(); } }
    
    public string MessageType { get; set; }

    public string VideoURL { get; set; }

    /// <summary>
    /// The Color is kept out of XML and written instead as a hex string under the
    /// "MessageTypeColor" element; the setter parses it back, so the colour survives a save and
    /// load.
    /// </summary>
    [XmlIgnore]
    public Color MessageTypeColor { get; set; }
    [XmlElement("MessageTypeColor")]
    public string MessageTypeColorAsHex
    {
      get { return this.MessageTypeColor.ToHex(); }
      set { this.MessageTypeColor = Color.FromHex(value); }
    }

    public List<VTAttachment> Attachments { get; set; }

    public bool Read { get; set; }

  }
}

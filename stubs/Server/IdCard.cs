// Stands in for the ID-card renderer (InitData.ICardURL, the path "idcard/{personid}" of this server): a POST
// answers a plain card of the member, drawn with SkiaSharp from the database and the community's idcard
// layout (colours, font sizes), as base64 PNG text; for an id that is no member, a 404 with a message
// that is no base64.
using SkiaSharp;

namespace Community.Server
{
    sealed partial class Api
    {
        const int CardWidth = 856, CardHeight = 540;

        static object IdCard(Call c)
        {
            var rows = c.Rows(@"select p.personid, p.profileid, p.membername, p.gender, p.dob, p.bloodgroup, p.countrycode, p.mobileno,
                p.photoimage, c.communityname, c.communityalias, c.custcareno, n.cityname as nativename, u.usertypename,
                coalesce(i.inverstextcolor, '#FFFFFF') as inverse, coalesce(i.textcolor, '#000000') as text,
                coalesce(i.titletextcolor, '#0D47A1') as title, coalesce(i.communityfontsize, 18) as communitysize,
                coalesce(i.memberfontsize, 16) as membersize, coalesce(i.nativefontsize, 14) as nativesize, coalesce(i.idfontsize, 12) as idsize
                from familydetails p join familymst f using (familyid) join community c using (communityid)
                left join citymst n on n.cityid = f.nativeid left join usertypemst u on u.usertype = p.usertype
                left join idcard i on i.communityid = c.communityid where p.personid = @id and p.isdeleted = 0");
            if (rows.Count == 0)
            {
                c.Http.Response.StatusCode = 404;
                return $"No member has the id {c["id"]}.";
            }
            var m = rows[0];
            string Text(string name) => m[name]?.ToString() ?? "";
            float Size(string name) => Convert.ToSingle(m[name]) * 2;
            using var card = new SKBitmap(CardWidth, CardHeight);
            using (var canvas = new SKCanvas(card))
            {
                var title = SKColor.Parse(Text("title"));
                using var fill = new SKPaint { IsAntialias = true };
                canvas.Clear(SKColors.White);
                fill.Color = title;
                canvas.DrawRect(0, 0, CardWidth, 110, fill);
                canvas.DrawRect(0, CardHeight - 50, CardWidth, 50, fill);
                fill.Color = SKColor.Parse(Text("inverse"));
                Write(canvas, Text("communityname"), CardWidth / 2, 62, SKTextAlign.Center, Size("communitysize"), fill, true);
                Write(canvas, Text("communityalias"), CardWidth / 2, 96, SKTextAlign.Center, Size("idsize"), fill);
                Write(canvas, "Customer care " + Text("custcareno"), CardWidth / 2, CardHeight - 17, SKTextAlign.Center, Size("idsize"), fill);

                // The photo, or a frame with the initial.
                var frame = new SKRect(40, 140, 240, 390);
                using var photo = Photo(Text("photoimage"));
                if (photo != null) canvas.DrawBitmap(photo, frame);
                else
                {
                    fill.Color = SKColors.LightGray;
                    canvas.DrawRect(frame, fill);
                    fill.Color = title;
                    Write(canvas, Text("membername").Length > 0 ? Text("membername").Substring(0, 1) : "?", frame.MidX, frame.MidY + 30, SKTextAlign.Center, 90, fill);
                }

                fill.Color = SKColor.Parse(Text("text"));
                float y = 175;
                Write(canvas, Text("membername"), 280, y, SKTextAlign.Left, Size("membersize"), fill, true);
                foreach (var (label, value) in new[] { ("ID", Text("profileid")), ("Native", Text("nativename")), ("Member", Text("usertypename")),
                    ("Date of birth", DateTime.TryParse(Text("dob"), out var dob) ? dob.ToString("dd-MMM-yyyy") : ""),
                    ("Blood group", Text("bloodgroup")), ("Mobile", Text("mobileno") == "" ? "" : "+" + Text("countrycode") + " " + Text("mobileno")) })
                    if (value != "") Write(canvas, label + ": " + value, 280, y += 50, SKTextAlign.Left, Size("nativesize"), fill);
            }
            using var png = card.Encode(SKEncodedImageFormat.Png, 100);
            return Convert.ToBase64String(png.ToArray());
        }

        /// <summary>A stored photo (base64), or null where there is none or it is no picture.</summary>
        static SKBitmap Photo(string base64)
        {
            try { return base64 == "" ? null : SKBitmap.Decode(Convert.FromBase64String(base64)); }
            catch (FormatException) { return null; }
        }

        /// <summary>Draws a line of text in a font that has its letters (Gujarati, Hindi and Latin names alike).</summary>
        static void Write(SKCanvas canvas, string text, float x, float y, SKTextAlign align, float size, SKPaint paint, bool bold = false)
        {
            var letter = text.FirstOrDefault(ch => ch > 127);
            var style = bold ? SKFontStyle.Bold : SKFontStyle.Normal;
            using var face = (letter != 0 ? SKFontManager.Default.MatchCharacter(null, style, null, letter) : null) ?? SKTypeface.FromFamilyName(null, style);
            using var font = new SKFont(face, size);
            canvas.DrawText(text, x, y, align, font, paint);
        }
    }
}

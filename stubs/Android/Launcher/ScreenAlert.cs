// Stand-in for Android: the dialog Xamarin.Forms' Android platform shows for DisplayAlert,
// answered from the text screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms.Internals;

namespace AndroidStandIn
{
    /// <summary>An open dialog: its title, message and buttons (numbered from 1 in this order).</summary>
    public sealed class ScreenAlert
    {
        /// <summary>
        /// Unlike a phone's dialog, which is answered by tapping, the answer here is typed: a
        /// 1-based number in range, else a button label matched trimmed and ignoring case; anything
        /// else gives null and sets no result.
        /// </summary>
        private Func<string, string> _resolve;

        public string Title { get; private set; }
        public string Message { get; private set; }
        public IReadOnlyList<string> Buttons { get; private set; }

        internal static ScreenAlert From(AlertArguments args)
        {
            var buttons = new List<string>();
            if (args.Accept != null) buttons.Add(args.Accept);
            if (args.Cancel != null) buttons.Add(args.Cancel);
            var alert = new ScreenAlert { Title = args.Title, Message = args.Message, Buttons = buttons };
            alert._resolve = answer =>
            {
                var chosen = alert.Choose(answer);
                if (chosen == null) return null;
                bool accepted = args.Accept != null && chosen.Value == 0;
                args.SetResult(accepted);
                return $"answered \"{buttons[chosen.Value]}\"";
            };
            return alert;
        }

        internal string Resolve(string answer) => _resolve(answer);

        private int? Choose(string answer)
        {
            answer = (answer ?? "").Trim();
            if (int.TryParse(answer, out var n) && n >= 1 && n <= Buttons.Count) return n - 1;
            for (int i = 0; i < Buttons.Count; i++)
                if (string.Equals(Buttons[i].Trim(), answer, StringComparison.OrdinalIgnoreCase)) return i;
            return null;
        }

        /// <summary>The dialog as the console prints it.</summary>
        public string Render()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"+--- alert: {Title}");
            if (!string.IsNullOrEmpty(Message))
                foreach (var line in Message.Replace("\r\n", "\n").Split('\n')) sb.AppendLine("| " + line);
            sb.AppendLine("+--- answer: " + string.Join("   ", Buttons.Select((b, i) => $"{i + 1} = \"{b}\"")));
            return sb.ToString();
        }

        public override string ToString() => Render();
    }
}

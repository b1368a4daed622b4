/*
 * A TextWriter that appends each char or string it receives to a WPF TextBox and scrolls to the
 * bottom. Every write is passed through the given Dispatcher, so any thread may write to it.
 */
using System.Text;
using System.IO;
using System.Windows.Threading;

using System.Windows.Controls;

namespace SystemIdentifier.FE.ControlHelpers
{
    public class ConsoleWriter : TextWriter
    {
        private TextBox _output = null;

        private Dispatcher _dispatcher;

        public ConsoleWriter(TextBox output, Dispatcher dispatcher)
        {
            _output = output;
            _dispatcher = dispatcher;
        }

        public override void Write(char value)
        {
            // Invoke is synchronous, so a worker thread that writes waits until the UI thread has
            // appended the text. Output from several threads therefore stays in call order.
            _dispatcher.Invoke(() =>
            {
                _output.Text += value.ToString();
                _output.ScrollToEnd();
            });
        }

        public override void Write(string value)
        {
            _dispatcher.Invoke(() =>
            {
                _output.Text += value;
                _output.ScrollToEnd();
            });
        }

        public override Encoding Encoding => Encoding.Unicode;
    }
}

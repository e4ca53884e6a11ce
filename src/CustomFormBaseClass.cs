/*
 * Runs one form of type T on its own STA thread and message loop, returning it once shown; while
 * that form stays visible, later calls reuse it and only retitle it on its own thread.
 */
using System.Threading;
using System.Windows.Forms;

namespace Maintenance
{
    public class CustomFormBaseClass<T> where T : Form, new()
    {
        private T form;

        public T Show(string windowName)
        {
            if (!IsVisible())
            {
                using (ManualResetEvent shown = new ManualResetEvent(false))
                {
                    Thread thread = new Thread(delegate ()
                    {
                        form = new T();
                        form.Shown += delegate { shown.Set(); };
                        Application.Run(form);
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    // Blocks until Shown fires, so form is assigned and has a handle before the
                    // Invoke below.
                    shown.WaitOne();
                }
            }
            form.Invoke((MethodInvoker)delegate { form.Text = windowName; });
            return form;
        }

        public bool IsVisible()
        {
            return form != null && !form.IsDisposed && form.Visible;
        }
    }
}

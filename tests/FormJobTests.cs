/*
 * Drives IM1HarnessForm through FormDriver to check two features: its control of the installed
 * EvmeriaRegulator Windows service and its switch between config files. Handlers are called by
 * name, and the shared ServiceController starts and stops the real service directly. The tests
 * therefore need that service installed and the right to control it, and they leave it in whatever
 * state they end in.
 */
using System.Collections.Generic;
using System.ServiceProcess;
using System.Windows.Forms;
using Xunit;

namespace Evmeria.Orpheus.IM1.Harness.Tests
{
    public class FormJobTests
    {
        private readonly ServiceController service = new ServiceController("EvmeriaRegulator");

        [Fact]
        public void StatusPollShowsTheServicesState()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                // ServiceController.Start and Stop return without waiting for the service to reach
                // its new state.
                service.Start();
                FormDriver.Call(form, "timer1_Tick");
                Assert.Equal("Running", FormDriver.Control<Label>(form, "regServiceStatusLabel").Text);
                service.Stop();
                FormDriver.Call(form, "timer1_Tick");
                Assert.Equal("Stopped", FormDriver.Control<Label>(form, "regServiceStatusLabel").Text);
            }
        }

        [Fact]
        public void StopStartStartsAStoppedServiceAndStopsARunningOne()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                // Forcing the stopped state first means the first click must start the service and
                // the second must stop it.
                service.Stop();
                FormDriver.Call(form, "regServiceStopStartBtn_Click");
                Assert.Equal(ServiceControllerStatus.Running, service.Status);
                Assert.Contains(": EvmeriaRegulator service started", FormDriver.Log(form));
                FormDriver.Call(form, "regServiceStopStartBtn_Click");
                Assert.Equal(ServiceControllerStatus.Stopped, service.Status);
                Assert.Contains(": EvmeriaRegulator service stopped", FormDriver.Log(form));
            }
        }

        // Application.StartupPath is the test host's folder, which holds neither config.
        [Fact]
        public void UsingTheRegulatorsConfigWithoutItSaysNotFound()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                // The boxes list collects the text of each message box raised after this call, in
                // the order shown.
                List<string> boxes = FormDriver.AnswerMessageBoxes(form);
                FormDriver.Control<RadioButton>(form, "radioButton2").Checked = true;
                // The expected list is the restart question followed by the NOT FOUND notice for
                // the regulator's config under the test host's startup path.
                Assert.Equal(new[] { "Restart of IM1 Harness required. Continue?", Application.StartupPath + "\\Evmeria.Orpheus.Service.Regulator.exe.config - NOT FOUND" }, boxes);
            }
        }

        [Fact]
        public void UsingTheHarnessConfigWithoutItSaysNotFound()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                List<string> boxes = FormDriver.AnswerMessageBoxes(form);
                // With useRegConf already set, checking radioButton2 raises no box, as the empty
                // list shows; switching back to radioButton1 then asks again and looks for the
                // harness's own config.
                form.useRegConf = true;
                FormDriver.Control<RadioButton>(form, "radioButton2").Checked = true;
                Assert.Empty(boxes);
                FormDriver.Control<RadioButton>(form, "radioButton1").Checked = true;
                Assert.Equal(new[] { "Restart of IM1 Harness required. Continue?", Application.StartupPath + "\\Evmeria.Orpheus.IM1.Harness.exe.config - NOT FOUND" }, boxes);
            }
        }
    }
}

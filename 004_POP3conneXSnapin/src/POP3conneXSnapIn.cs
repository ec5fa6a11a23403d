using Microsoft.ManagementConsole;
using ExchangeConnectorSettings;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// The snap-in the console loads: a root node with the service status, user profiles and event
    /// logging nodes. The activation data is read at start.
    /// </summary>
    public class POP3conneXSnapIn : SnapIn
    {
        public POP3conneXSnapIn()
        {
            // A new Activation.xml gets a fresh order detail; an existing one keeps its own.
            GetConfiguration activation = new GetConfiguration(ProductActivation.SetCustomerOrderDetail());
            ProductActivation.TrialStartDate = activation.GetTrialStartDate;
            ProductActivation.CustomerOrderDetail = activation.GetCustomerOrderDetail;
            ProductActivation.RegistredActivation = ProductActivation.ValidationActivationCode(activation.GetActivationCode);

            RootNode = new SampleScopeNode("VELTADOR POP3conneX", null, null);
            RootNode.Children.Add(new SampleScopeNode("Service status", typeof(OptionFormView), typeof(OptionControl)));
            RootNode.Children.Add(new SampleScopeNode("User profiles", typeof(SelectionFormView), typeof(SelectionControl)));
            RootNode.Children.Add(new SampleScopeNode("Event logging", typeof(LoggerFormView), typeof(LoggerControl)));
        }
    }
}

/*
 * Widens the time tolerance of a WCF endpoint's message security, so clients whose clocks are up
 * to six hours off are still accepted. Because it is a BehaviorExtensionElement it can be named in
 * configuration, and CreateBehavior gives WCF a fresh instance to use as the IEndpointBehavior.
 * Validate rejects bindings that have no security element. AddBindingParameters edits the
 * binding's elements, including secure-conversation bootstrap elements, and swaps in a
 * CustomBinding built from them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace GarneVio.GarneVioWebService {
  public class TimeSyncFreeEndpointBehavior : BehaviorExtensionElement, IEndpointBehavior {
		/// <summary>
		/// Six hours, used both as the allowed clock difference and as the session key renewal
		/// interval.
		/// </summary>
		readonly TimeSpan clockSkew = TimeSpan.FromHours(6);

    protected override object CreateBehavior() {
      return new TimeSyncFreeEndpointBehavior();
    }

    public override Type BehaviorType {
      get {
        return typeof(TimeSyncFreeEndpointBehavior);
      }
    }

    #region IEndpointBehavior Members

    public void Validate(ServiceEndpoint endpoint) {
      BindingElementCollection elements = endpoint.Binding.CreateBindingElements();
      SecurityBindingElement sbe = elements.Find<SecurityBindingElement>();

      if (sbe == null) {
        throw new ConfigurationErrorsException("SecurityBindingElement was expected in binding");
      }
    }

    public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) {
      BindingElementCollection elements = endpoint.Binding.CreateBindingElements();
      SecurityBindingElement sbe = elements.Find<SecurityBindingElement>();
      sbe.LocalServiceSettings.SessionKeyRenewalInterval = clockSkew;
      sbe.LocalClientSettings.SessionKeyRenewalInterval = clockSkew;
      sbe.LocalServiceSettings.MaxClockSkew = clockSkew;
      sbe.LocalClientSettings.MaxClockSkew = clockSkew;
      sbe.LocalClientSettings.CookieRenewalThresholdPercentage = 100;
      // Union merges the four supporting-token collections and drops any parameter object listed
      // twice, so each one is adjusted only once.
      var supportingParameters =
          ((IEnumerable<System.ServiceModel.Security.Tokens.SecurityTokenParameters>)sbe.EndpointSupportingTokenParameters.Endorsing)
          .Union(sbe.EndpointSupportingTokenParameters.Signed)
          .Union(sbe.EndpointSupportingTokenParameters.SignedEncrypted)
          .Union(sbe.EndpointSupportingTokenParameters.SignedEndorsing);
      foreach (var tokenParameters in supportingParameters) {
        // A secure-conversation token is set up through its own bootstrap security element, which
        // has separate client and service settings, so those settings get the same skew.
        var bootstrapTokenParameters = tokenParameters as System.ServiceModel.Security.Tokens.SecureConversationSecurityTokenParameters;
        if (bootstrapTokenParameters == null) continue;
        var bootstrapSecurityBindingElement = (SecurityBindingElement)bootstrapTokenParameters.BootstrapSecurityBindingElement;
        if (bootstrapSecurityBindingElement == null) continue;
        bootstrapSecurityBindingElement.LocalServiceSettings.MaxClockSkew = clockSkew;
        bootstrapSecurityBindingElement.LocalClientSettings.MaxClockSkew = clockSkew;
        bootstrapSecurityBindingElement.LocalServiceSettings.SessionKeyRenewalInterval = clockSkew;
        bootstrapSecurityBindingElement.LocalClientSettings.SessionKeyRenewalInterval = clockSkew;
        bootstrapSecurityBindingElement.LocalClientSettings.CookieRenewalThresholdPercentage = 100;
      }
      // The edits went into the collection returned by CreateBindingElements, so the endpoint's
      // binding is rebuilt from it for them to take effect.
      endpoint.Binding = new CustomBinding(elements);
    }

    /// <summary>
    /// Nothing changes at runtime, since all work is done through the binding.
    /// </summary>
    public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) {
    }

    public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) {
    }

    #endregion
  }
}

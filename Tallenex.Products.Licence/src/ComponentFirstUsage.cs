/*
 * Records and reports the first use of a component inside a package, at most once per package and
 * component pair for the life of a static list. LogFirstUsage checks that list, then reads a
 * stored timestamp and sent flag through Activation.LFCUT. If a positive timestamp is stored and
 * the flag parses as true, it stops. Otherwise it reuses that timestamp, or stores a new one with
 * a false flag through SFCUT, and calls Send. Send runs SendAsync on a new thread, which posts a
 * LogUsageRequest to the licensing SOAP service and, when the call returns without throwing,
 * stores the same timestamp with a true flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Tallenex.Products.Licence.WebServiceClasses;
using Tallenex.Logging;

namespace Tallenex.Products.Licence
{
  internal class ComponentFirstUsage
  {
    /// <summary>
    /// Static, so every instance shares it. Keys have the form pid + "-" + cid, and each key stops
    /// any further attempt for that pair.
    /// </summary>
    private static List<string> _alreadyTriedToLog = new List<string>();

    private Activation.RAI _r;
    private string _pid;
    private string _cid;
    /// <summary>
    /// Tick count of the first-usage time. It is set from the stored value or from DateTime.Now,
    /// and SendAsync reads it on another thread, so it must be assigned before Send is called.
    /// </summary>
    private long _t;

    public ComponentFirstUsage(Activation.RAI r, string pid, string cid)
    {
      CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "('" + r + "','" + pid + "','" + cid + "').");
      _r = r;
      _pid = pid;
      _cid = cid;
    }

    public void LogFirstUsage()
    {
      CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "LogFirstUsage().");
      if (_r == null)
      {
        CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "LogFirstUsage() canceled: _r is null.");
        return;
      }
      // The key is added before the send outcome is known, so a failed send is not retried by this
      // list. The false flag left in storage lets a later LogFirstUsage call in a fresh process
      // retry.
      if (_alreadyTriedToLog.Contains(_pid + "-" + _cid))
      {
        CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "LogFirstUsage() aready tried - exit.");
        return;
      }
      _alreadyTriedToLog.Add(_pid + "-" + _cid);

      string st;
      string ss;
      Activation.LFCUT(_r.PID, _pid, _cid, out st, out ss);
      CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "LogFirstUsage() LFCUT t_s = '" + st + "', s_s = '" + ss + "'.");
      // A stored timestamp is reused only when it parses as a long greater than zero. Null,
      // unparsable, zero or negative values fall through to writing a new one; for example, st =
      // "0" records DateTime.Now.
      if (st != null)
      {
        if (long.TryParse(st, out _t))
        {
          if (_t > 0)
          {
            // Only a flag that parses as true ends the method. A null or unparsable flag counts as
            // not sent, so the original timestamp is sent again.
            if (ss != null)
            {
              bool s;
              if (bool.TryParse(ss, out s))
              {
                if (s)
                {
                  CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "LogFirstUsage() already sent - exit.");
                  return;
                }
              }
            }
            CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "LogFirstUsage() last send failed - send.");
            Send();
            return;
          }
        }
      }

      // The new timestamp is stored with a false flag before sending. If the send fails, a later
      // run finds a positive timestamp and resends that same time.
      _t = DateTime.Now.Ticks;

      st = _t.ToString();
      ss = false.ToString();
      Activation.SFCUT(_r.PID, _pid, _cid, st, ss);
      CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "LogFirstUsage() not sent - send.");
      Send();
    }

    private void Send()
    {
      CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "Send().");
      // The thread is started and never joined, so LogFirstUsage returns at once and never sees
      // the outcome.
      Thread t = new Thread(new ThreadStart(SendAsync));
      t.Start();
    }
    private void SendAsync()
    {
      CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "SendAsync().");
      try
      {
        LogUsageRequest request = new LogUsageRequest();
        request.SerialNumber = _r.SN;
        request.RequestCode = _r.RC;
        request.ActivationCode = _r.AC;
        request.PackageId = _pid;
        request.ComponentId = _cid;
        // new DateTime(_t) has Unspecified kind, so DateTimeOffset applies the local offset, and
        // "o" formats it as round-trip ISO 8601 with that offset.
        request.DateTime = new DateTimeOffset(new DateTime(_t)).ToString("o");
        request.Data = new LogUsageRequestData();
        request.Data.ComputerName = System.Environment.MachineName;
        request.Data.UserName = System.Environment.UserName;
        request.Data.DomainName = System.Environment.UserDomainName;
        request.Data.OSVersion = System.Environment.OSVersion.Version.ToString();

        CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + ".SendAsync() request = '" + request + "'.");
        string requestSerialized = request.Serialize();
        CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + ".SendAsync() requestSerialized = '" + requestSerialized + "'.");

        // Plain HTTP with no transport security, with one-minute open, send and close timeouts and
        // a ten-minute receive timeout.
        System.ServiceModel.Channels.Binding binding = new System.ServiceModel.BasicHttpBinding(System.ServiceModel.BasicHttpSecurityMode.None);
        binding.Name = "LicensingSoap"; // "LicensingSoap"
        binding.CloseTimeout = TimeSpan.Parse("00:01:00");
        binding.OpenTimeout = TimeSpan.Parse("00:01:00");
        binding.ReceiveTimeout = TimeSpan.Parse("00:10:00");
        binding.SendTimeout = TimeSpan.Parse("00:01:00");

        System.ServiceModel.EndpointAddress endpointAddress = new System.ServiceModel.EndpointAddress(WebServices.LicensingSoapClient.Address);

        WebServices.LicensingSoapClient licensing = new WebServices.LicensingSoapClient(binding, endpointAddress);

        string responseSerialized = licensing.LogComponentFirstUsage(requestSerialized);
        CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + ".SendAsync() responseSerialized = '" + responseSerialized + "'.");
        // The response is deserialized and logged but not inspected, so any call that returns
        // without an exception counts as sent.
        LogUsageResponse response = LogUsageResponse.DeSerialize(responseSerialized);
        CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + ".SendAsync() response = '" + response + "'.");

        // The flag becomes true only here. Any exception raised while building the request,
        // calling the service or deserializing the reply is caught below, which leaves the stored
        // flag false.
        string s = _t.ToString();
        string q = true.ToString();
        Activation.SFCUT(_r.PID, _pid, _cid, s, q);
        CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + "SendAsync() SFCUT().");
      }
      catch (Exception ex)
      {
        CommonMemLog.WriteLine(typeof(ComponentFirstUsage).ToString() + ".SendAsync() web service exception.");
        CommonMemLog.WriteLine(ex.ToString());
      }
    }
  }
}

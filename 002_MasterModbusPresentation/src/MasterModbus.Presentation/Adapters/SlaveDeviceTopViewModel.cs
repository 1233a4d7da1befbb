/*
 * Exposes one slave device's settings, held by ISlaveDevicesComponent, as bindable properties for
 * a settings view, and keeps the device's tree node label in step. The constructor copies
 * protocol, interface, address, attempt count, timeout, name and comment into fields. It turns
 * protocol and interface into list indexes by matching display strings. Text setters send a value
 * to the component only when Validate accepts it, but always keep the typed text and raise
 * PropertyChanged, so the view can show invalid input while the component keeps its last good
 * value. The byte order flags, and the byte labels and colors derived from them, are read from the
 * component on every get.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using MasterModbus.Application;
using MasterModbus.Domain;
using ModbusProtocol = MasterModbus.Messages.ModbusProtocol;
using Nevron.UI.WinForm.Controls;
using MasterModbus.Presentation.MVP;
using MasterModbus.Presentation.Properties;

namespace MasterModbus.Presentation.Adapters
{
  public sealed class SlaveDeviceTopViewModel : BaseViewModelWithDataAnnotation
  {
    /// <summary>
    /// Labels for the four byte cells; the Byte*Text getters arrange them to show the resulting
    /// byte order.
    /// </summary>
    private const string Num1 = "1";
    private const string Num2 = "2";
    private const string Num3 = "3";
    private const string Num4 = "4";
    private readonly ISlaveDevicesComponent _slaveDevicesComponent;
    private readonly TreeNodeCollection _treeNodeRepository;
    private int _interfacesSelectedIndex;
    private int _protocolSelectedIndex;
    private string _address;
    /// <summary>
    /// Only Rtu and Ascii have display strings, so a device whose protocol is any other value gets
    /// no protocol selected.
    /// </summary>
    private readonly Dictionary<ModbusProtocol, string> _protocolValues;
    private string _attemptCount;
    private string _responseTimeout;
    private string _deviceName;
    private string _comment;

    internal SlaveDeviceTopViewModel(Guid deviceUniqueId,
      ISlaveDevicesComponent slaveDevicesComponent,
      TreeNodeCollection treeNodeRepository,
      IEnumerable<(string InterfaceName, string InterfaceValue)> interfaceItems = null)
    {
      DeviceUniqueId = deviceUniqueId;
      _slaveDevicesComponent = slaveDevicesComponent ?? throw new ArgumentNullException(nameof(slaveDevicesComponent));
      _treeNodeRepository = treeNodeRepository;
      _protocolValues = new Dictionary<ModbusProtocol, string>
      {
        {ModbusProtocol.Rtu, Resources.Rtu},
        {ModbusProtocol.Ascii, Resources.Ascii}
      };
      ProtocolItems = _protocolValues.Values.ToList();
      // ToDictionary throws if two items share an InterfaceName; a null sequence gives an empty
      // map, so every interface lookup misses.
      InterfaceItems = interfaceItems?.ToDictionary(item => item.InterfaceName, item => item.InterfaceValue) ??
                       new Dictionary<string, string>();

      // A protocol missing from _protocolValues maps to an empty string, which matches no item, so
      // FindIndex yields -1, meaning no selection.
      var currentProtocol = _protocolValues.TryGetValue(slaveDevicesComponent.GetProtocol(deviceUniqueId), out var protocolValue)
        ? protocolValue
        : string.Empty;
      _protocolSelectedIndex = ProtocolItems.FindIndex(item => string.Equals(item, currentProtocol, StringComparison.InvariantCulture));

      var currentInterface = slaveDevicesComponent.GetInterfaceName(deviceUniqueId) ?? string.Empty;
      // The index is the name's position among the dictionary keys, or -1 when the device's
      // interface is not listed; InterfacesSelectedIndex and Address map it back through
      // ElementAtOrDefault.
      _interfacesSelectedIndex = InterfaceItems.Keys.ToList().FindIndex(item => string.Equals(item, currentInterface, StringComparison.InvariantCulture));

      // Uses the helper rather than the Address setter so SetAddress is not called again while
      // loading; the helper also clears any Address error.
      UpdateViewModelByAddress(slaveDevicesComponent.GetAddress(deviceUniqueId).ToString());
      _attemptCount = slaveDevicesComponent.GetAttemptCount(deviceUniqueId).ToString();
      _responseTimeout = slaveDevicesComponent.GetResponseTimeout(deviceUniqueId).ToString();
      _deviceName = slaveDevicesComponent.GetDeviceName(deviceUniqueId);
      _comment = slaveDevicesComponent.GetComment(deviceUniqueId);
    }

    /// <summary>
    /// There is no backing field, so each get reads the component. The setter raises a change only
    /// for this property, not for the Byte*Text properties derived from it.
    /// </summary>
    public bool IsElderByteForward
    {
      get => _slaveDevicesComponent.GetElderByteForward(DeviceUniqueId);
      set
      {
        _slaveDevicesComponent.SetElderByteForward(value, DeviceUniqueId);
        OnPropertyChanged(nameof(IsElderByteForward));
      }
    }

    /// <summary>
    /// The setter raises a change only for this property, not for the Byte*Color and Byte*Text
    /// properties that depend on the flag.
    /// </summary>
    public bool IsElderRegisterForward
    {
      get => _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId);
      set
      {
        _slaveDevicesComponent.SetElderRegisterForward(value, DeviceUniqueId);
        OnPropertyChanged(nameof(IsElderRegisterForward));
      }
    }

    /// <summary>
    /// Byte1 and Byte2 use ActiveCaption when the elder register is not forward, and Byte3 and
    /// Byte4 use the opposite colors, so the highlighted pair swaps when the flag flips.
    /// </summary>
    public Color Byte1Color
    {
      get
      {
        return _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId) 
          ? SystemColors.InactiveCaption 
          : SystemColors.ActiveCaption;
      }
    }

    public Color Byte2Color
    {
      get
      {
        return _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId)
          ? SystemColors.InactiveCaption
          : SystemColors.ActiveCaption;
      }
    }

    public Color Byte3Color
    {
      get
      {
        return _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId)
          ? SystemColors.ActiveCaption
          : SystemColors.InactiveCaption;
      }
    }

    public Color Byte4Color
    {
      get
      {
        return _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId)
          ? SystemColors.ActiveCaption
          : SystemColors.InactiveCaption;
      }
    }

    /// <summary>
    /// Read left to right, the four Byte*Text getters give: neither flag 1 2 3 4; byte forward only
    /// 2 1 4 3; register forward only 3 4 1 2; both flags 4 3 2 1. Register forward swaps the two
    /// halves, and byte forward swaps the bytes within each pair.
    /// </summary>
    public string Byte1Text
    {
      get
      {
        var byteForward = _slaveDevicesComponent.GetElderByteForward(DeviceUniqueId);
        return _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId)
          ? byteForward ? Num4 : Num3
          : byteForward ? Num2 : Num1;
      }
    }

    public string Byte2Text
    {
      get
      {
        var byteForward = _slaveDevicesComponent.GetElderByteForward(DeviceUniqueId);
        return _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId)
          ? byteForward ? Num3 : Num4
          : byteForward ? Num1 : Num2;
      }
    }

    public string Byte3Text
    {
      get
      {
        var byteForward = _slaveDevicesComponent.GetElderByteForward(DeviceUniqueId);
        return _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId)
          ? byteForward ? Num2 : Num1
          : byteForward ? Num4 : Num3;
      }
    }

    public string Byte4Text
    {
      get
      {
        var byteForward = _slaveDevicesComponent.GetElderByteForward(DeviceUniqueId);
        return _slaveDevicesComponent.GetElderRegisterForward(DeviceUniqueId) 
          ? byteForward ? Num1 : Num2 
          : byteForward ? Num3 : Num4;
      }
    }

    public string Comment
    {
      get => _comment;
      set
      {
        // The component is updated only when Validate accepts the value; the field and the
        // notification follow either way.
        if (Validate(value, nameof(Comment)))
          _slaveDevicesComponent.SetComment(value, DeviceUniqueId);
        
        _comment = value;
        OnPropertyChanged(nameof(Comment));
      }
    }

    /// <summary>
    /// Range converts the string and checks it against 10 to 10000, so "5" or "abc" fails, stays in
    /// the field and is not sent. Required rejects an empty string.
    /// </summary>
    [Required(
      AllowEmptyStrings = false,
      ErrorMessageResourceName = nameof(Resources.ResponseTimeoutRange),
      ErrorMessageResourceType = typeof(Resources))]
    [Range(
      10,
      10000,
      ErrorMessageResourceName = nameof(Resources.ResponseTimeoutRange),
      ErrorMessageResourceType = typeof(Resources))]
    public string ResponseTimeout
    {
      get => _responseTimeout;
      set
      {
        // Convert.ToInt32 runs only after validation has passed, so it sees text already accepted
        // as a number in range.
        if (Validate(value, nameof(ResponseTimeout)))
          _slaveDevicesComponent.SetResponseTimeout(Convert.ToInt32(value), DeviceUniqueId);
        
        _responseTimeout = value;
        OnPropertyChanged(nameof(ResponseTimeout));
      }
    }

    public Guid DeviceUniqueId { get; }
    public List<string> ProtocolItems { get; }
    public Dictionary<string, string> InterfaceItems { get; }
    
    /// <summary>
    /// Attempt counts from 0 to 3 are accepted; for example, "4" fails Range and the component
    /// keeps its previous count.
    /// </summary>
    [Required(
      AllowEmptyStrings = false,
      ErrorMessageResourceName = nameof(Resources.AttemptCountRange),
      ErrorMessageResourceType = typeof(Resources))]
    [Range(
      0,
      3,
      ErrorMessageResourceName = nameof(Resources.AttemptCountRange),
      ErrorMessageResourceType = typeof(Resources))]
    public string AttemptCount
    {
      get => _attemptCount;
      set
      {
        if (Validate(value, nameof(AttemptCount)))
          _slaveDevicesComponent.SetAttemptCount(Convert.ToInt32(value), DeviceUniqueId);
        
        _attemptCount = value;
        OnPropertyChanged(nameof(AttemptCount));
      }
    }

    /// <summary>
    /// Names must be 1 to 25 characters; an empty string fails Required, which has a message
    /// separate from the length one.
    /// </summary>
    [Required(
      AllowEmptyStrings = false,
      ErrorMessageResourceName = nameof(Resources.DeviceNameEmptyOrWhitespace),
      ErrorMessageResourceType = typeof(Resources))]
    [StringLength(
      25,
      MinimumLength = 1,
      ErrorMessageResourceName = nameof(Resources.DeviceNameLength),
      ErrorMessageResourceType = typeof(Resources))]
    public string DeviceName
    {
      get => _deviceName;
      set
      {
        if (Validate(value, nameof(DeviceName)))
          _slaveDevicesComponent.SetDeviceName(value, DeviceUniqueId);

        _deviceName = value;
        // The tree label is rebuilt from the component's stored data, not from _deviceName, so
        // after an invalid name it still shows the last accepted one.
        UpdateTreeNodeText();
        OnPropertyChanged(nameof(DeviceName));
      }
    }
    
    public int InterfacesSelectedIndex
    {
      get => _interfacesSelectedIndex;
      set
      {
        // Assigning the current index does nothing, so RollBackToValid does not resend an
        // unchanged interface.
        if (_interfacesSelectedIndex == value)
          return;
        
        // The index is stored before the component call, so the selection stays even when the
        // component rejects it.
        _interfacesSelectedIndex = value;
        // Clears the Address error because the address is sent again with the new interface and is
        // checked there.
        RemoveError(nameof(Address));
        // An index outside InterfaceItems, such as -1, yields a default pair whose key and value
        // are null.
        var selectedInterface = InterfaceItems.ElementAtOrDefault(value);
        CatchExceptions(() =>
          {
            // int.Parse(Address) throws FormatException or OverflowException when the address text
            // is not a valid int; both are handled with the address range message.
            _slaveDevicesComponent.SetInterfaceName(
              selectedInterface.Key,
              selectedInterface.Value,
              int.Parse(Address),
              DeviceUniqueId);
          },
          nameof(InterfacesSelectedIndex))
          .HandleException<InterfaceBusyException>(null, Resources.InterfaceBusy)
          .HandleException<Application.Exceptions.DeviceAddressException>()
          .HandleException<FormatException>(null, MasterModbus.Properties.Resources.DeviceAddressRange)
          .HandleException<OverflowException>(null, MasterModbus.Properties.Resources.DeviceAddressRange)
          .ThrowIfUnhandled();
        UpdateTreeNodeText();
        OnPropertyChanged(nameof(InterfacesSelectedIndex));
      }
    }

    public int ProtocolSelectedIndex
    {
      get => _protocolSelectedIndex;
      set
      {
        if (_protocolSelectedIndex == value)
          return;

        _protocolSelectedIndex = value;
        // An out-of-range index gives a null protocol, so no display string matches and
        // FirstOrDefault's default pair sends the enum's default value; index 0 sends Rtu.
        var protocol = ProtocolItems.ElementAtOrDefault(value);
        _slaveDevicesComponent.SetProtocol(_protocolValues.FirstOrDefault(item => 
          string.Equals(item.Value, protocol, StringComparison.InvariantCulture)).Key, DeviceUniqueId);
        OnPropertyChanged(nameof(ProtocolSelectedIndex));
      }
    }
    
    public string Address
    {
      get => _address;
      set
      {
        // Clears the interface error because SetAddress checks the address together with the
        // current interface.
        RemoveError(nameof(InterfacesSelectedIndex));
        // The final handler for Exception also catches Convert.ToInt32 failures, such as "abc" or
        // a number too large for int, and reports the address range message.
        CatchExceptions(() =>
          _slaveDevicesComponent.SetAddress(Convert.ToInt32(value),
            InterfaceItems.ElementAtOrDefault(_interfacesSelectedIndex).Key, DeviceUniqueId),
          nameof(Address))
          .HandleException<Application.Exceptions.DeviceAddressException>()
          .HandleException<InterfaceBusyException>(null, Resources.InterfaceBusy)
          .HandleException<Exception>(
          null,
          MasterModbus.Properties.Resources.DeviceAddressRange);
        // The text is kept and shown whether or not the component accepted it.
        _address = value;
        UpdateTreeNodeText();
        OnPropertyChanged(nameof(Address));
      }
    }

    /// <summary>
    /// Restores the fields from the component's stored device data by assigning through the
    /// setters, so validation and notifications run again. The interface is set before the address
    /// so SetAddress checks against the restored interface. Throws InvalidOperationException when
    /// the stored interface or protocol has no display entry. Comment and the byte order flags are
    /// not reassigned.
    /// </summary>
    internal void RollBackToValid()
    {
      var deviceData = _slaveDevicesComponent.GetSlaveDeviceDataByGuid(DeviceUniqueId);
      DeviceName = deviceData.Name;
      // The stored name is looked up as a key, and its display value is then found among Values to
      // get the index.
      if (!InterfaceItems.TryGetValue(deviceData.InterfaceName, out var interfaceDisplayName))
      {
        throw new InvalidOperationException();
      }
      InterfacesSelectedIndex = InterfaceItems.Values.ToList().IndexOf(interfaceDisplayName);
      Address = deviceData.Address.ToString();
      ResponseTimeout = deviceData.ResponseTimeout.ToString();
      if (!_protocolValues.TryGetValue(deviceData.Protocol, out var protocol))
      {
        throw new InvalidOperationException();
      }
      ProtocolSelectedIndex = _protocolValues.Values.ToList().IndexOf(protocol);
      AttemptCount = deviceData.AttemptCount.ToString();
      UpdateTreeNodeText();
    }

    /// <summary>
    /// Sets the address without calling the component; used while loading values the component
    /// already holds.
    /// </summary>
    private void UpdateViewModelByAddress(string address)
    {
      _address = address;
      RemoveError(nameof(Address));
      OnPropertyChanged(nameof(Address));
    }

    /// <summary>
    /// Builds the label from the stored name, the localized interface name and the address using
    /// the TreeNodeDeviceName format. It returns quietly when the device has no node, but throws
    /// InvalidOperationException when the component has no data for the device or its interface is
    /// not in InterfaceItems.
    /// </summary>
    private void UpdateTreeNodeText()
    {
      var node = _treeNodeRepository.GetBySlaveDeviceUniqueId(DeviceUniqueId);
      if (node == null)
        return;
      
      var deviceData =
        _slaveDevicesComponent.GetSlaveDeviceDataByGuid(DeviceUniqueId) ?? throw new InvalidOperationException();
      if (!InterfaceItems.TryGetValue(deviceData.InterfaceName, out var interfaceLocalized))
      {
        throw new InvalidOperationException();
      }

      node.Text = string.Format(Resources.TreeNodeDeviceName,
        deviceData.Name,
        interfaceLocalized,
        deviceData.Address);
    }
  }
}

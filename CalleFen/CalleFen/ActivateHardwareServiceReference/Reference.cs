namespace CalleFen.ActivateHardwareServiceReference
{
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class GetPurchasedProductsRequest
    {
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetPurchasedProducts", Namespace="http://tempuri.org/", Order=0)]
        public CalleFen.ActivateHardwareServiceReference.GetPurchasedProductsRequestBody Body;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetPurchasedProductsRequest()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetPurchasedProductsRequest(CalleFen.ActivateHardwareServiceReference.GetPurchasedProductsRequestBody Body)
        {
            this.Body = Body;
        }
    }

    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetPurchasedProductsRequestBody
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetPurchasedProductsRequestBody()
        {
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class AddHardwareRequest
    {
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="AddHardware", Namespace="http://tempuri.org/", Order=0)]
        public CalleFen.ActivateHardwareServiceReference.AddHardwareRequestBody Body;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddHardwareRequest()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddHardwareRequest(CalleFen.ActivateHardwareServiceReference.AddHardwareRequestBody Body)
        {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class AddHardwareResponse
    {
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="AddHardwareResponse", Namespace="http://tempuri.org/", Order=0)]
        public CalleFen.ActivateHardwareServiceReference.AddHardwareResponseBody Body;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddHardwareResponse()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddHardwareResponse(CalleFen.ActivateHardwareServiceReference.AddHardwareResponseBody Body)
        {
            this.Body = Body;
        }
    }

    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AddHardwareRequestBody
    {
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string login;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string pass;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string saleid;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string base64HardwareIdFile;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string computerName;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string authSeed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddHardwareRequestBody()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddHardwareRequestBody(string login, string pass, string saleid, string base64HardwareIdFile, string computerName, string authSeed)
        {
            this.login = login;
            this.pass = pass;
            this.saleid = saleid;
            this.base64HardwareIdFile = base64HardwareIdFile;
            this.computerName = computerName;
            this.authSeed = authSeed;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AddHardwareResponseBody
    {
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string AddHardwareResult;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddHardwareResponseBody()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddHardwareResponseBody(string AddHardwareResult)
        {
            this.AddHardwareResult = AddHardwareResult;
        }
    }
}

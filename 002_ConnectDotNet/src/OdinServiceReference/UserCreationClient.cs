namespace Connect_DotNet.OdinServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class UserCreationClient : System.ServiceModel.ClientBase<UserCreation>, UserCreation {
        public UserCreationClient() {
        }
        
        public UserCreationClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UserCreationClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UserCreationClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UserCreationClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string Login(string strRequestData) {
            return base.Channel.Login(strRequestData);
        }
        
        public System.Threading.Tasks.Task<string> LoginAsync(string strRequestData) {
            return base.Channel.LoginAsync(strRequestData);
        }
        
        public string LogOff(string strRequestData) {
            return base.Channel.LogOff(strRequestData);
        }
        
        public System.Threading.Tasks.Task<string> LogOffAsync(string strRequestData) {
            return base.Channel.LogOffAsync(strRequestData);
        }
        
        public string CreateRetailUser(string strRequestUserData) {
            return base.Channel.CreateRetailUser(strRequestUserData);
        }
        
        public System.Threading.Tasks.Task<string> CreateRetailUserAsync(string strRequestUserData) {
            return base.Channel.CreateRetailUserAsync(strRequestUserData);
        }
        
        public string UpdatePGLimits(string strRequestUserData) {
            return base.Channel.UpdatePGLimits(strRequestUserData);
        }
        
        public System.Threading.Tasks.Task<string> UpdatePGLimitsAsync(string strRequestUserData) {
            return base.Channel.UpdatePGLimitsAsync(strRequestUserData);
        }
        
        public string UpdateUserTemplate(string strRequestData) {
            return base.Channel.UpdateUserTemplate(strRequestData);
        }
        
        public System.Threading.Tasks.Task<string> UpdateUserTemplateAsync(string strRequestData) {
            return base.Channel.UpdateUserTemplateAsync(strRequestData);
        }
        
        public string UpdateQVLTemplate(string strRequestData) {
            return base.Channel.UpdateQVLTemplate(strRequestData);
        }
        
        public System.Threading.Tasks.Task<string> UpdateQVLTemplateAsync(string strRequestData) {
            return base.Channel.UpdateQVLTemplateAsync(strRequestData);
        }
        
        public string DealerToClientMapping(string strRequestData) {
            return base.Channel.DealerToClientMapping(strRequestData);
        }
        
        public System.Threading.Tasks.Task<string> DealerToClientMappingAsync(string strRequestData) {
            return base.Channel.DealerToClientMappingAsync(strRequestData);
        }
        
        public string FundsViewSummary(string strRequestData) {
            return base.Channel.FundsViewSummary(strRequestData);
        }
        
        public System.Threading.Tasks.Task<string> FundsViewSummaryAsync(string strRequestData) {
            return base.Channel.FundsViewSummaryAsync(strRequestData);
        }
        
        public string GetPeriodicityList(string strRequestData) {
            return base.Channel.GetPeriodicityList(strRequestData);
        }
        
        public System.Threading.Tasks.Task<string> GetPeriodicityListAsync(string strRequestData) {
            return base.Channel.GetPeriodicityListAsync(strRequestData);
        }
        
        public string UpdateRetailUser(string strRequestUserData) {
            return base.Channel.UpdateRetailUser(strRequestUserData);
        }
        
        public System.Threading.Tasks.Task<string> UpdateRetailUserAsync(string strRequestUserData) {
            return base.Channel.UpdateRetailUserAsync(strRequestUserData);
        }
        
        public string UpdateSIMCTTemplate(string strRequestUserData) {
            return base.Channel.UpdateSIMCTTemplate(strRequestUserData);
        }
        
        public System.Threading.Tasks.Task<string> UpdateSIMCTTemplateAsync(string strRequestUserData) {
            return base.Channel.UpdateSIMCTTemplateAsync(strRequestUserData);
        }
        
        public string AutoSquareOffSettings(string strRequestUserData) {
            return base.Channel.AutoSquareOffSettings(strRequestUserData);
        }
        
        public System.Threading.Tasks.Task<string> AutoSquareOffSettingsAsync(string strRequestUserData) {
            return base.Channel.AutoSquareOffSettingsAsync(strRequestUserData);
        }
    }
}

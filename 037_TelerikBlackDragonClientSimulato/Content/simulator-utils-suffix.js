// Simulator suffix of cordova.js: every cordova.exec call goes to the simulator's execution processor (the object
// bound as ICE_CordovaExecutionProcessor), which answers through cordova.callbackSuccess and cordova.callbackError.
(function (cordova) {
    var simulatorExec = function (success, fail, service, action, args) {
        var callbackId = service + cordova.callbackId++;
        if (success || fail) {
            cordova.callbacks[callbackId] = { success: success, fail: fail };
        }

        ICE_CordovaExecutionProcessor.Execute(service, action, callbackId, JSON.stringify(args || []));
    };

    cordova.define.remove("cordova/exec");
    cordova.define("cordova/exec", function (require, exports, module) {
        module.exports = simulatorExec;
    });
    cordova.exec = simulatorExec;
})(window.cordova);

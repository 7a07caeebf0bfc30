// Creates the Analytics monitor for your Analytics project and starts it: from then on it collects, stores
// and submits the statistics data of your app. Run it once the device is ready.
document.addEventListener('deviceready', function () {
    var productId = '{projectKey}';
    cordova.exec(function () {
        cordova.exec(null, null, 'EqatecAnalytics', 'MonitorStart', []);
    }, null, 'EqatecAnalytics', 'FactoryCreateMonitorWithSettings', [{ productId: productId }]);
}, false);

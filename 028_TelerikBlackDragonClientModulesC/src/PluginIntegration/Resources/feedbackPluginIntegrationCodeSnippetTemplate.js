// Initializes the AppFeedback plugin with your AppFeedback project's API key.
// Call it from your onDeviceReady success callback, before the first call to the AppFeedback service.
var feedbackApiKey = '{projectKey}';
feedback.initialize(feedbackApiKey);

// The service worker that requestSubscription (js/app.js) registers: a push message is shown as a
// notification.
self.addEventListener('push', event => {
    event.waitUntil(self.registration.showNotification('PelriRa', { body: event.data ? event.data.text() : '' }));
});

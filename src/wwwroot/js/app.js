// The JavaScript functions that the client's components call through IJSRuntime.

// Draws (or redraws) a Chart.js chart on the canvas with the given id.
const charts = {};
window.setup = (id, config) => {
    const canvas = document.getElementById(id);
    if (!canvas) return;
    if (charts[id]) charts[id].destroy();
    charts[id] = new Chart(canvas, config);
};

// Wires the EXPORT button (#export-excel) to download the page's list table as an Excel sheet. The
// button is drawn after this is first called, so one listener on the document, added once, serves
// every EXPORT button whenever it appears.
let exportWired = false;
window.export_excel = () => {
    if (exportWired) return;
    exportWired = true;
    document.addEventListener('click', event => {
        if (!event.target.closest('#export-excel')) return;
        const table = document.querySelector('table.tbl-parent');
        if (!table) return;
        const sheet = '<html><head><meta charset="utf-8"></head><body>' + table.outerHTML + '</body></html>';
        const link = document.createElement('a');
        link.href = URL.createObjectURL(new Blob([sheet], { type: 'application/vnd.ms-excel' }));
        link.download = (document.title || 'table') + '.xls';
        link.click();
        // The download reads the blob after the click returns, so the URL is revoked later.
        setTimeout(() => URL.revokeObjectURL(link.href), 10000);
    });
};

// Called after a list page has loaded its rows: the rows are paged by the server, so only the
// export button needs wiring to the new table.
window.TablePaginate = () => window.export_excel();

window.screenResolution = {
    getWidth: () => window.innerWidth
};

// The application server's public key (VAPID, P-256, base64url) that push subscriptions are made
// for; the backend that sends the pushes holds its private key.
const applicationServerKey = 'BKsFq7v8KN-o_onnx1xFr5gKPtJ4Ud_ZMvUxdil5TcrnzDB91mwD2Q-y7zAiLul6UMxRn8MocjKebo__z2YC_gI';

const base64 = buffer => btoa(String.fromCharCode(...new Uint8Array(buffer)));

// Registers the service worker and asks the browser for a push subscription, making one when there
// is none yet; answers null where the browser has no push service or the user declines.
window.blazorPushNotifications = {
    requestSubscription: async () => {
        try {
            if (!('serviceWorker' in navigator) || !('PushManager' in window)) return null;
            const registration = await navigator.serviceWorker.register('push-worker.js');
            await navigator.serviceWorker.ready;
            let subscription = await registration.pushManager.getSubscription();
            if (!subscription) {
                const key = Uint8Array.from(atob(applicationServerKey.replace(/-/g, '+').replace(/_/g, '/')), c => c.charCodeAt(0));
                subscription = await registration.pushManager.subscribe({ userVisibleOnly: true, applicationServerKey: key });
            }
            return { url: subscription.endpoint, p256dh: base64(subscription.getKey('p256dh')), auth: base64(subscription.getKey('auth')) };
        } catch {
            return null;
        }
    }
};

/* Page script shared by the views (eKYC, ReKYC, Mobile): the functions that the code-behind
   registers (ScriptManager.RegisterStartupScript), and the plain helpers with which a view fills
   the hidden fields and flags that its code-behind reads, then posts back. No styling. */

function byId(id) { return document.getElementById(id); }
function textOf(html) { return new DOMParser().parseFromString(html || '', 'text/html').body.textContent; }

// the messages the code-behind registers: a plain alert
function alertModal(title, msg) { alert(textOf(title) + (msg ? '\n\n' + textOf(msg) : '')); }
var alertModalLinkSend = alertModal, alertModalLinkSendSuccessfully = alertModal, confirmDetailsShowErrorAlert = alertModal;
function startCountdown() { }   // the code-behind itself shows the OTP field after sending it
// registered after postbacks to close a loading box; there is none here
if (!window.$) window.$ = function () { return { modal: function () { } }; };
// a picked file of another type than the list given (e.g. 'JPG,PNG,JPEG') is refused
function validateFileExtensionByFileName(fileName, label, extensions) {
    var ext = (fileName || '').split('.').pop().toUpperCase();
    if (!fileName || extensions.split(',').indexOf(ext) < 0) { alertModal('Error', 'Please upload ' + (label || 'a file') + ' of type ' + extensions + '!'); return false; }
    return true;
}

// a message the code-behind leaves in hdnMsgModalOpen ("title####text")
function showPendingMsg() {
    var h = byId('hdnMsgModalOpen');
    if (h && h.value) { var p = h.value.split('####'); h.value = ''; alertModal(p[0], p[1]); }
}

// clicks by element id, kept across UpdatePanel refreshes (the panel's elements are replaced)
var clickHandlers = {};
function onClick(id, fn) { clickHandlers[id] = fn; }
document.addEventListener('click', function (e) {
    for (var el = e.target; el && el !== document; el = el.parentNode)
        if (el.id && clickHandlers[el.id]) { e.preventDefault(); clickHandlers[el.id](e); return; }
});
// sets the flag that the code-behind waits on and posts back through its button
function postFlag(flagId, value, buttonId) { byId(flagId).value = value; byId(buttonId).click(); }

function afterLoad(fn) {
    window.addEventListener('load', function () {
        fn();
        if (window.Sys && Sys.WebForms) Sys.WebForms.PageRequestManager.getInstance().add_endRequest(fn);
    });
}
afterLoad(showPendingMsg);

// the browser's location into hdnLatitude / hdnLongitude / hdnTimestamp, then done(text)
function fillLocation(done) {
    if (!navigator.geolocation) { if (done) done(''); return; }
    navigator.geolocation.getCurrentPosition(function (p) {
        var t = new Date(p.timestamp).toISOString().replace('T', ' ').substring(0, 19);
        if (byId('hdnLatitude')) { byId('hdnLatitude').value = p.coords.latitude; byId('hdnLongitude').value = p.coords.longitude; byId('hdnTimestamp').value = t; }
        if (done) done(p.coords.latitude + '####' + p.coords.longitude + '####' + t);
    }, function () { if (done) done(''); });
}

// camera into a <video>, or a picked picture: the image as a data URL in hdnImage with its size
function startCamera(videoId, audio) {
    if (!navigator.mediaDevices || !navigator.mediaDevices.getUserMedia) return Promise.reject();
    return navigator.mediaDevices.getUserMedia({ video: true, audio: !!audio }).then(function (s) { var v = byId(videoId); v.srcObject = s; v.muted = true; v.play(); return s; });
}
function takePicture(videoId, fileId, done) {
    function keep(src, w, h) {
        var c = document.createElement('canvas'); c.width = w; c.height = h;
        c.getContext('2d').drawImage(src, 0, 0, w, h);
        byId('hdnImage').value = c.toDataURL('image/png');
        byId('hdnActualWidth').value = w; byId('hdnActualHeight').value = h; byId('hdnActualAspectRatio').value = w / h;
        if (byId('hdnCaptureBoxWidth')) byId('hdnCaptureBoxWidth').value = byId(videoId).clientWidth;
        done();
    }
    var f = byId(fileId), v = byId(videoId);
    if (f && f.files.length) {
        var img = new Image();
        img.onload = function () { keep(img, img.naturalWidth, img.naturalHeight); };
        img.src = URL.createObjectURL(f.files[0]);
    }
    else if (v.videoWidth) keep(v, v.videoWidth, v.videoHeight);
    else alertModal('Error', 'Please allow the camera or choose a photo.');
}

// a drawing canvas whose picture (PNG data URL on white) goes into the field fieldId
function signaturePad(canvasId, fieldId) {
    var c = byId(canvasId), g = c.getContext('2d'), drawing = false;
    function clear() { g.fillStyle = '#fff'; g.fillRect(0, 0, c.width, c.height); byId(fieldId).value = ''; }
    function at(e) { var r = c.getBoundingClientRect(); return [e.clientX - r.left, e.clientY - r.top]; }
    clear(); g.lineWidth = 2; g.strokeStyle = '#000';
    c.addEventListener('pointerdown', function (e) { drawing = true; var p = at(e); g.beginPath(); g.moveTo(p[0], p[1]); });
    c.addEventListener('pointermove', function (e) { if (!drawing) return; var p = at(e); g.lineTo(p[0], p[1]); g.stroke(); });
    window.addEventListener('pointerup', function () { if (drawing) { drawing = false; byId(fieldId).value = c.toDataURL('image/png'); } });
    return clear;
}

// the IPV video: recorded from the camera (start / stop) or chosen, posted with the location to
// the page itself (its Page_Load keeps a POSTed file "video" and field "locationandtime")
var ipvRecorder = null, ipvChunks = [];
function ipvRecord(videoId) {
    startCamera(videoId, true).then(function (s) {
        ipvChunks = []; ipvRecorder = new MediaRecorder(s);
        ipvRecorder.ondataavailable = function (e) { ipvChunks.push(e.data); };
        ipvRecorder.start();
    }, function () { alertModal('Error', 'Please allow the camera or choose a video.'); });
}
function ipvUpload(fileId, done) {
    function send(video) {
        fillLocation(function (loc) {
            var fd = new FormData(); fd.append('video', video, 'ipv.webm'); fd.append('locationandtime', loc);
            fetch(location.href, { method: 'POST', body: fd, credentials: 'same-origin' }).then(function (r) { return r.text(); }).then(done);
        });
    }
    var f = byId(fileId);
    if (f && f.files.length) send(f.files[0]);
    else if (ipvRecorder) { ipvRecorder.onstop = function () { ipvRecorder.stream.getTracks().forEach(function (t) { t.stop(); }); send(new Blob(ipvChunks, { type: 'video/webm' })); }; ipvRecorder.stop(); }
    else alertModal('Error', 'Please record or choose the video first.');
}

// live trades: posts the page's token to LiveTradesService.asmx/<method> and lists the rows
function listLiveTrades(method, fields, tableId) {
    var body = new URLSearchParams(fields);
    fetch('LiveTradesService.asmx/' + method, { method: 'POST', body: body, credentials: 'same-origin' })
        .then(function (r) { return r.text(); })
        .then(function (t) {
            var rows, tbl = byId(tableId);
            try { rows = JSON.parse(t); } catch (e) { tbl.textContent = t; return; }
            if (!rows.length) { tbl.textContent = 'No trades today.'; return; }
            var keys = Object.keys(rows[0]);
            tbl.textContent = '';
            [keys].concat(rows.map(function (r) { return keys.map(function (k) { return r[k]; }); })).forEach(function (cells) {
                var tr = tbl.insertRow();
                cells.forEach(function (c) { tr.insertCell().textContent = c; });
            });
        });
}

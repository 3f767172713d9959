// Calls from JavaScript to C#: each is queued in extCalls and carried out by the node's next Evaluate, which then
// removes it.
var extCalls = [];
var extCallId = 0;
var Ext = {};
var pxDoAlertMsg = '';

function AddExternalCall(module, name, parameters) {
    extCallId++;
    extCalls.push({ ID: extCallId, Module: module, Name: name, Parameters: parameters });
    return extCallId;
}

function RemoveExternalCall(id) {
    for (var i = 0; i < extCalls.length; i++) {
        if (extCalls[i].ID == id) {
            extCalls.splice(i, 1);
            return;
        }
    }
}

// The node shows the message in a message box after its next Evaluate.
function alert(msg) {
    pxDoAlertMsg = String(msg);
}

// The node's own methods, called from JavaScript.
var PixelJS = {
    Log: function (msg) { AddExternalCall('PixelJS', 'Log', [msg]); },
    LoadJSFile: function (fileName) { AddExternalCall('PixelJS', 'LoadJSFile', [fileName]); },
    LoadExternalLib: function (fileName) { AddExternalCall('PixelJS', 'LoadExternalLib', [fileName]); }
};

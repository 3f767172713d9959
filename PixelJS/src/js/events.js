// An event: handlers added to it are called in turn by Invoke.
function PxEvent() {
    this.handlers = [];
}

PxEvent.prototype.Add = function (handler) {
    this.handlers.push(handler);
};

PxEvent.prototype.Invoke = function () {
    for (var i = 0; i < this.handlers.length; i++) {
        this.handlers[i].apply(this, arguments);
    }
};

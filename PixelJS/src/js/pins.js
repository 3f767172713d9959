// The script's pins. An output's values go to the host pin when isModified is set; an input's values come from
// the host pin, and OnChange is invoked when they change.
function PinOut(name, type) {
    this.name = name;
    this.type = type;
    this.values = [];
    this.isModified = false;
}

PinOut.prototype.SetValues = function (values) {
    this.values = values;
    this.isModified = true;
};

function PinIn(name, type) {
    this.name = name;
    this.type = type;
    this.values = [];
    this.OnChange = new PxEvent();
}

PinIn.prototype.SetSliceCount = function (count) {
    this.values.length = count;
};
